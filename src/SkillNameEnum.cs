/// <summary>
/// String names of skills, agentia and props; SkillSystem compares release-data Name against Skill6
/// and Agentia1 to choose instant effects.
/// </summary>
public class SkillNameEnum
{
    //元件
    public const string Skill1 = "skill1";
    public const string Skill2 = "skill2";
    public const string Skill3 = "skill3";
    public const string Skill4 = "skill4";
    public const string Skill5 = "skill5";
    public const string Skill6 = "skill6";
    public const string Skill7 = "skill7";
    public const string Skill9 = "skill9";
    public const string Skill11 = "skill11";
    
    public const string Agentia1 = "agentia1";
    public const string Prop1 = "prop1";
    public const string Prop2 = "prop2";
    public const string UAV = "UAV";
}
