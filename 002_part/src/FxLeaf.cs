/*
 * Moves a leaf sprite leftward with a random starting velocity and acceleration, integrated each
 * physics step, and destroys it once it passes a fixed x position.
 */
using UnityEngine;

public class FxLeaf : MonoBehaviour
{
	const int AnimationsCount = 2;

	[SerializeField]
	Animator animator;

	Vector3 velocity;
	Vector3 accel;

	public void PlayAnimation()
	{
		// The integer Random.Range excludes its upper bound, so this plays "Leaf_1" or "Leaf_2".
		animator.Play("Leaf_" + Random.Range(1, AnimationsCount + 1));
	}

	void Awake()
	{
		velocity = new Vector3(Random.Range(-300.0f, -100.0f), Random.Range(-80.0f, 20.0f), 0.0f);
		accel = new Vector3(Random.Range(-10.0f, -30.0f), Random.Range(-5.0f, 5.0f), 0.0f);
	}

	void FixedUpdate()
	{
		float frameTime = Time.fixedDeltaTime;
		velocity += accel * frameTime;
		transform.position += velocity * frameTime;

		if (transform.position.x < -432f)
		{
			Destroy(gameObject);
		}
	}
}
