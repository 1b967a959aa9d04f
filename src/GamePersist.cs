/// <summary>
/// Stores the active profile slot and an xml version, written by Persist and read by Unpersist in
/// the same field order. The ActiveProfile setter keeps only slots 0 to MAX_SAVEABLE_PROFILES - 1
/// (0–4 by default), while Unpersist assigns the field directly. The record id is the object's hash
/// code.
/// </summary>
public class GamePersist : Persistable
{
	// slot usage between 0 and MAX_SAVEABLE_PROFILES - 1
	public static int MAX_SAVEABLE_PROFILES = 5;
	
	public int activeProfile = 0;
	
	public int xmlVersion = 1;
	
	public int ActiveProfile {
		get {return activeProfile;}
		set {
				if(value >= 0 && value < MAX_SAVEABLE_PROFILES) {
					activeProfile = value;
				}
		}
	}
	
	public string GetId() {
		return GetHashCode().ToString();
	}
	
	public void Persist(Persister persister) {
		persister.WriteStartObject(GetId(), typeof(GamePersist));
		persister.WriteIntValue("xmlVersion", xmlVersion);
		persister.WriteIntValue("activeProfile", activeProfile);
		persister.WriteEndObject();
	}
	
	public void Unpersist(Unpersister unpersister) {
		unpersister.ReadStartObject(typeof(GamePersist));
		xmlVersion = unpersister.ReadIntValue("xmlVersion");
		activeProfile = unpersister.ReadIntValue("activeProfile");
	}
}
