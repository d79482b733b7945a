/*
 * Serializable level setup that links a save name to a scene name, with money and unit limits
 * whose field initializers are -1.
 */
using System;

[Serializable]
public class LevelConfiguration {
	public string SaveName;
	
	public string SceneName;
	
	public int MoneyLimit = -1;
	
	public int UnitLimit = -1;

	public LevelConfiguration(string saveName, string sceneName, int moneyLimit, int unitLimit)
	{
		this.SaveName = saveName;
		this.SceneName = sceneName;
		this.MoneyLimit = moneyLimit;
		this.UnitLimit = unitLimit;
	}
}
