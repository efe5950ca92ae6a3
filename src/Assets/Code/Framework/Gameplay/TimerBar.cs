/*
 * A countdown bar that shrinks a sprite's x scale in proportion to the time left, switches to a
 * second colour and blinks below a threshold, fades out over the last second, and raises a static
 * TimerExpired event when time runs out. Counting happens only while activeTimer is true.
 * SetupValues sets it to false, so the caller must set it afterwards.
 */
using UnityEngine;
using System;

public class TimerBar : MonoBehaviour
{	
	public static event System.EventHandler TimerExpired;
	virtual protected void OnTimerExpired()
	{
		if(TimerExpired != null)
		{
			TimerExpired(this, new System.EventArgs());
		}
	}

	public GameObject scaleSprite;
	public bool activeTimer = false;
	public float timeLimit = 1;
	public float timeColor2 = 25f / 100f;
	public Color startColor = Color.white;
	public Color color2 = Color.white;

	private float timeLeft = 0f;
	private float blinkTime = 0f;
	private float blinkTimeMax = 0.5f;
	private float alpha = 0f;
	private float maxSpriteWidth = 0f;

	private UISlicedSprite slicedSprite; 	// YEAH, I CACHE STUFF!

	public float TimeLeft
	{
		get
		{
			return timeLeft;
		}
	}

	void Awake()
	{
		// Awake captures the full width before any shrinking, and OnEnable and Update scale
		// relative to it.
		maxSpriteWidth = scaleSprite.transform.localScale.x;
		slicedSprite = scaleSprite.GetComponent<UISlicedSprite>();
	}

	void OnEnable()
	{
		Vector3 scale = scaleSprite.transform.localScale;
		scale.x = maxSpriteWidth;
		timeLeft = timeLimit;
		scaleSprite.transform.localScale = scale;
		scaleSprite.active = true;
		slicedSprite.color = startColor;
	}

	public void SetupValues(float maxTime, float redTime, float currentTime = 0f)
	{
		timeLimit = maxTime;
		timeColor2 = redTime;

		activeTimer = false;

		// OnEnable is reused to reset width, colour and timeLeft to the new limit. currentTime
		// then replaces timeLeft only if it lies in (0, maxTime]; otherwise the bar starts full.
		OnEnable();

		if((currentTime > 0f) && (currentTime <= maxTime))
		{
			timeLeft = currentTime;
		}
	}
	public void SetCurrentTime(float currentTime)
	{
		timeLeft = currentTime;
	}

	void Update() 
	{
		if(activeTimer == false)
			return;

		timeLeft -= Time.deltaTime;

		// Clearing activeTimer makes the event fire once, because Update returns early afterwards.
		if(timeLeft <= 0f)
		{		
			scaleSprite.active = false;
			activeTimer = false;

			OnTimerExpired();
		}
		else
		{
			if(slicedSprite != null)
			{
				Color c = startColor;
				if(timeLeft < timeColor2)
				{
					c = color2;

					blinkTime -= Time.deltaTime;
					// The blink period is 0.5 s, halved once below half the threshold. With
					// timeColor2 = 10, alpha toggles every 0.5 s between 10 and 5 seconds left,
					// and every 0.25 s below 5.
					if(blinkTime < 0f)
					{
						blinkTime = blinkTimeMax;

						if(timeLeft < timeColor2/2)
							blinkTime *= 0.5f;

						if(alpha > 0)
							alpha = 0f;
						else
							alpha = 1f;
					}
					c.a = alpha;
				}
				// In the last second, alpha equals the time left, e.g. 0.4 s gives alpha 0.4,
				// which overrides the blink.
				if(timeLeft < 1f)
				{
					c.a = timeLeft;
				}
				
				slicedSprite.color = c;
			}
		
			// With timeLimit 60 and timeLeft 15, factor is 0.25, so the bar is a quarter of its
			// full width.
			float factor = timeLeft / timeLimit;

			Vector3 scale = scaleSprite.transform.localScale;
			scale.x = factor * maxSpriteWidth;
			scaleSprite.transform.localScale = scale;
		}
	}
}
