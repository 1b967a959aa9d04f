/*
 * In debug builds only, logs the game object when Awake or Start runs, as chosen by alertWhen, and
 * always logs it on OnDestroy.
 */
using UnityEngine;

public class InstantiationDebugAlert : MonoBehaviour {

	public enum AlertWhen {
		Awake,
		Start
	}

	public AlertWhen alertWhen = AlertWhen.Awake;
	
	//handle
	private void Awake () {
		if( alertWhen == AlertWhen.Awake ) {
			if( Debug.isDebugBuild ) {
				Debug.Log( string.Format( "{0}.Awake()", this.gameObject ) );
			}
		}
	}
	
	private void Start () {
		if( alertWhen == AlertWhen.Start ) {
			if( Debug.isDebugBuild ) {
				Debug.Log( string.Format( "{0}.Start()", this.gameObject ) );
			}
		}
	}
	
	private void OnDestroy () {
		if( Debug.isDebugBuild ) {
			Debug.Log( string.Format( "{0}.OnDestroy()", this.gameObject ) );
		}
	}
}
