/*
 * Loads the headquarters code from DataManager, or from PlayerPrefs when there is none, creates
 * and saves a random code if nothing is stored, and shows it on three digit signs.
 */
using UnityEngine;

public class CodeHQ : MonoBehaviour {
	
	private static string KEY = "code-headquarters";
	
	public DigitSign[] digits;
	 
	string code = string.Empty;
	
	void Start() {
		
		DataManager dataManager = DataManager.instance;
		
		if( dataManager ) {
			
			code = dataManager.GetString(KEY, string.Empty);
		}
		else {
		
			code = PlayerPrefs.GetString(KEY, string.Empty);
		}
		
		
		
		if( code.Length == 0 ) {
		
			// The code is stored as three comma-separated digits, such as "4,0,7", which the split
			// below turns back into 4, 0 and 7.
			code = string.Format("{0},{1},{2}",
				UnityEngine.Random.Range(0,10),
				UnityEngine.Random.Range(0, 10),
				UnityEngine.Random.Range(0, 10)
				);
			
			if( dataManager ) {
				
				dataManager.SetString( KEY, code );
			}
			else {
			
				PlayerPrefs.SetString( KEY, code );
			}
			
			PlayerPrefs.Save();
			
		}
		
		if( digits.Length == 3 ) {
			
			string[] parts = code.Split(new char[]{','});
			
			for( int i=0; i < 3; ++i ) {
				
				digits[i].Digit = System.Convert.ToInt32(parts[i]);
			}
		}
		
	}
	
	public string Code {
		
		get { return code; }
	}
	
	
}
