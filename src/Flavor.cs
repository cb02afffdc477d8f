/// <summary>
/// A named state of the session that comes and goes (logging in, loading friends, a purchase ...)
/// with values by key. A missing key reads as null. Once removed from Caramel it is gone.
/// </summary>
public class Flavor : Table<string, object> {
  public string _name;
  public bool gone = false;

  public Flavor(string name) { _name = name; }
}
