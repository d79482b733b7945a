using UnityEngine;

// Plays a tree shake sound as long as at least one game object of the given layers is inside the trigger of the object this component is attached to.
public class TreeShakeAudioController : BackgroundAudioControllerBase {
	public LayerMask Layers;
	public AudioClip AudioClip;

	/// <summary>
	/// Counts overlapping objects so audio starts on the first entry and stops only when the last
	/// leaves.
	/// </summary>
	private int CollisionCounter = 0;

	public override void OnAudioGivenAway() {
		var source = AudioSource;

		if (source.clip == AudioClip) {
			source.Stop();
			// Only clears the source if it is still playing this clip.
			source.clip = null;
		}
	}

	public override void OnAudioTaken() {
		var source = AudioSource;

		source.clip = AudioClip;
		source.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		// Random pitch and start offset keep neighbouring trees from sounding in sync.
		source.time = UnityEngine.Random.Range(0, AudioClip.length);
		source.loop = true;
		source.Play();
	}

	private void OnTriggerEnter(Collider other) {
		if ((1 << other.gameObject.layer & Layers.value) != 0) {
			CollisionCounter++;
			if (CollisionCounter == 1)
				TakeOverAudio();
		}
	}

	private void OnTriggerExit(Collider other) {
		if ((1 << other.gameObject.layer & Layers.value) != 0) {
			CollisionCounter--;
			if (CollisionCounter == 0)
				GiveAwayAudio();
		}
	}
}
