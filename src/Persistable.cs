/*
 * An object that Persister writes and Unpersister reads back under its id.
 */
public interface Persistable
{
	string GetId();
	void Persist(Persister persister);
	void Unpersist(Unpersister unpersister);
}
