/// <summary>
/// A task update for Lua: a kill (type 1, the unit's name and a count) or a mini-game event (its
/// type, the object's name and the hero's job, with exit marking that the hero left).
/// </summary>
public class TaskData
{
    public int type;
    public string name;
    public int count;
    public string job;
    public bool exit;

    public TaskData(int type, string name, int count)
    {
        this.type = type;
        this.name = name;
        this.count = count;
    }

    public TaskData(int type, string name, string job, bool exit = false)
    {
        this.type = type;
        this.name = name;
        this.job = job;
        this.exit = exit;
    }
}

/// <summary>A hero's HP for Lua, by the hero's Lua number.</summary>
public class LifeData
{
    public int id;
    public int hp;

    public LifeData(int id, int hp)
    {
        this.id = id;
        this.hp = hp;
    }
}

public enum MiniGameType
{
    TrapPunish = 2,
}
