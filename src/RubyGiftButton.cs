using UnityEngine;

/// <summary>
/// The lobby's ruby-gift button. The count of unread ruby gifts is shared by every copy.
/// </summary>
public class RubyGiftButton : MonoBehaviour {
  public static int unreads = 0;
}
