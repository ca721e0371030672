/*
 * Aspect owning the single Battle instance for a fight, created with the aspect; GetBattle fetches
 * it from any container that holds a DataSystem.
 */
using PRIRORIO.Battle;
using SyleRel.AspectContainer;

/******************************
 * Battle Data System
 * 管理每次战斗相关的数据
 * 包括所有参与战斗的挑战者, 战场环境, 敌人等等
 ******************************/

public class DataSystem :  Aspect
{
	Battle _battle = new Battle();
	public Battle Battle { get {return _battle;} }

	public DataSystem ()
	{
	}
}

public static class DataExtensions
{
	public static Battle GetBattle(this IContainer container)
	{
		var dataSystem = container.GetAspect<DataSystem>();
		return dataSystem.Battle;
	}
}
