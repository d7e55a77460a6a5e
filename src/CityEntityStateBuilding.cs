/*
 * Building state that adds optional overrides for the open flag and the shop sign's state, each
 * value paired with a flag saying whether to use it, plus an interaction config.
 */
using System;
using UnityEngine;

[Serializable]
public class CityEntityStateBuilding : CityEntityState
{
	[Serializable]
	public class CityBuildingOverrideSettings
	{
		public bool overrideIsOpen;
		public bool isOpenOverride;
		public bool overrideSignState;
		public CityShopSign.State signStateOverride;
	}

	[SerializeField]
	private CityBuildingOverrideSettings _overrideSettings;
	public CityBuildingOverrideSettings overrideSettings
	{
		get { return _overrideSettings; }
	}

	[SerializeField]
	private CityEntityInteractConfig _interactConfig;
	public CityEntityInteractConfig interactConfig
	{
		get { return _interactConfig; }
	}

	public CityEntityStateBuilding(string name) : base(name) { }
}
