/*
 * At start, passes 0, 2000000 and 2 to Count on the sibling Counter.
 */
using UnityEngine;

public class TestCounter : MonoBehaviour {
  public Counter _counter;
	
	private void Start () {
    _counter = GetComponent<Counter>();
    _counter.Count(0, 2000000, 2);
	}
}
