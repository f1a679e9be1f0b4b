/*
 * Starts a screen flash each time the elapsed time passes the next entry of Timings; at most one
 * flash fires per frame, and nothing happens after the last entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class ActionFlash : ActionModifier
{
	public Color Color = Color.gray;
	public float Duration = 0.1f;
	public float StayDuration;
	public List<float> Timings;
	
	protected float dTimeAcc = 0;
	protected int flashCounter = 0;
	
	// Use this for initialization
	void Start ()
	{}
	
	// Update is called once per frame
	void Update ()
	{
		if (flashCounter >= Timings.Count)
			return;
		
		dTimeAcc += Time.deltaTime;
		
		if (dTimeAcc > Timings[flashCounter])
		{
			OverlayController.Instance.StartFlash(Color, Duration, StayDuration);
			flashCounter++;
		}
	}
}
