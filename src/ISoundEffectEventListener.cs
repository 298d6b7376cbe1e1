/*
 * Listener notified with either of the two SoundEffectEvent values, Start or Finish, which are
 * declared below.
 */
using UnityEngine;


public interface ISoundEffectEventListener {

	void NotifiedEvent(SoundEffectEvent e);

}

public enum SoundEffectEvent {Start, Finish}
