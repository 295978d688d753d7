using System;
using UnityEngine;

namespace Dungeon {
/// <summary>
/// Sits on the object whose animation clips raise events and forwards each event to the model.
/// Events raised before Initialize are dropped.
/// </summary>
public class AnimationRig : MonoBehaviour {
  public delegate void EventHandler(string eventName);

  // callback handler, events that can be sent for this model
  private EventHandler m_eventHandler;

  public void Initialize(EventHandler eventHandler) {
    m_eventHandler = eventHandler;
  }

  public void OnEventHandler(string eventName) {
    // forward animation event to our event handler
    if (m_eventHandler != null) {
      m_eventHandler(eventName);
    }
  }
} // class AnimationRig
} // namespace Dungeon
