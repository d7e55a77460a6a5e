/*
 * Event state that adds an array of active flags for the entity's visual objects, along with a
 * single event config and an array of event configs.
 */
using System;
using UnityEngine;

[Serializable]
public class CityEntityStateEvent : CityEntityState
{
	[SerializeField]
	private bool[] _visualObjectActiveStates;
	public bool[] visualObjectActiveStates
	{
		get { return _visualObjectActiveStates; }
	}

	[SerializeField]
	private CityEntityEventConfig _eventConfig;
	public CityEntityEventConfig eventConfig
	{
		get { return _eventConfig; }
	}

	[SerializeField]
	private CityEntityEventConfig[] _eventConfigs;
	public CityEntityEventConfig[] eventConfigs
	{
		get { return _eventConfigs; }
	}

	public CityEntityStateEvent(string name) : base(name) { }
}
