/*
 * Defines the contract for an element a controller can focus: a transform, alive and active
 * checks, and hooks to take control, take control and fire, drop control and tick. A small class
 * pairs a string index with an object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class BaseControlledElement
{
    public string Index = null;

    public List<ControlledActions> Actions = null;

    public abstract Transform CurrentTransform { get; }

    public abstract bool IsAlive { get; }

    public abstract bool IsActive { get; }

    public abstract void SetElementControlAndDoAction();

    public abstract void SetElementControl();

    public abstract void ClearElementControl();

    public abstract void TickElementControl();
}

public class StringControlledElement
{
	public string Index = null;
	public object CurrentObject = null;
	
	public StringControlledElement(string ind, object obj)
	{
		Index = ind;
		CurrentObject = obj;
	}	
}
