/*
 * Hands out the game's sound clips by name. The sound files are not part of the project, so each
 * name gets a silent placeholder clip of that name, made once and then reused.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AudioContainer {
	private static Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

	public static AudioClip getAudioClip (string name) {
		AudioClip clip;
		if (!_clips.TryGetValue(name, out clip)) {
			clip = AudioClip.Create(name, 1, 1, 44100, false, false);
			_clips.Add(name, clip);
		}
		return clip;
	}
}
