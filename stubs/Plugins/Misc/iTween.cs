// Stand-in for iTween: PunchScale, a damped shake of an object's scale over a time that leaves it at the scale it had.
using UnityEngine;

public class iTween : MonoBehaviour
{
	Vector3 baseScale;
	Vector3 amount;
	float time;
	float elapsed;
	bool finished;

	// Pushes the scale towards scale + amount at once and lets it swing back about the original scale, dying away over the
	// time; the same punch asked for again while it runs goes on, another one starts over from the same original scale.
	public static void PunchScale(GameObject target, Vector3 amount, float time)
	{
		if (target == null) return;
		iTween tween = target.GetComponent<iTween>();
		if (tween != null && !tween.finished)
		{
			if (tween.amount == amount && tween.time == time) return;
		}
		else
		{
			tween = target.AddComponent<iTween>();
			tween.baseScale = target.transform.localScale;
		}
		tween.amount = amount;
		tween.time = time;
		tween.elapsed = 0f;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		if (time <= 0f || elapsed >= time)
		{
			transform.localScale = baseScale;
			finished = true;
			Destroy(this);
			return;
		}
		transform.localScale = baseScale + amount * Punch(elapsed / time);
	}

	// 0 at the start, near 1 soon after, then swinging about 0 with a period of 0.3 of the time, halving every 0.1.
	static float Punch(float t)
	{
		return Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * 2f * Mathf.PI / 0.3f);
	}
}
