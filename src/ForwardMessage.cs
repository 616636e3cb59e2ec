/*
 * Relays SendMessage calls to another object. Forward resends the given string as a message name,
 * and ForwardToConstruct passes it as the argument of SendToConstruct.
 */
using UnityEngine;

public class ForwardMessage : MonoBehaviour {
  public GameObject forwardTo;
  public SendMessageOptions options;
  
  void Start () {
    if (forwardTo == null) {
      // With no target assigned and no parent, this throws a NullReferenceException.
      forwardTo = transform.parent.gameObject;
    }
  }
  
  void Forward(string message) {
    forwardTo.SendMessage(message, options);
  }
  
  void ForwardToConstruct(string message) {
    forwardTo.SendMessage("SendToConstruct", message, options);
  }
}
