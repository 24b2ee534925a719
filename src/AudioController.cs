/*
 * The scene's audio component. GameController adds one to itself when the scene has none; no
 * script calls into it.
 */
using UnityEngine;

public class AudioController : MonoBehaviour {
}
