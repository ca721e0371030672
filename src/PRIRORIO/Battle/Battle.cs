using System.Collections.Generic;

namespace PRIRORIO.Battle
{
    /// <summary>
    /// The sides of one battle. BattleFactory fills it: the heroes, the enemies (teams[1]) and the
    /// machines.
    /// </summary>
    public class Battle
    {
        public List<Team> teams = new List<Team>();
    }

    public class Team
    {
        public int teamID;
        public ControlModes mode;
        public List<Unit> units = new List<Unit>();

        public Team(int teamID, ControlModes mode)
        {
            this.teamID = teamID;
            this.mode = mode;
        }

        /// <summary>A new list of the units not marked dead, in team order.</summary>
        public List<Unit> AllAliveUnits
        {
            get { return units.FindAll(unit => !unit.IsDead); }
        }
    }

    /// <summary>Who drives a team. The heroes' side is Human, also read as Player.</summary>
    public enum ControlModes
    {
        Human,
        Player = Human,
        Machine,
        Computer,
    }

    [System.Flags]
    public enum Alliance
    {
        Ally = 1,
        Enemy = 2,
        Neutrality = 4,
    }

    public static class AllianceExtensions
    {
        public static bool Contains(this Alliance alliance, Alliance part)
        {
            return (alliance & part) == part;
        }
    }

    /// <summary>The layer bits of obstacles and of the three teams' units.</summary>
    [System.Flags]
    public enum Layers
    {
        Obstacle = 1 << 9,
        Team1 = 1 << 10,
        Team2 = 1 << 11,
        Unit = Team1 | Team2 | 1 << 12,
    }

    public static class LayersExtensions
    {
        /// <summary>The layer index of a single bit, e.g. Team1 (1 &lt;&lt; 10) gives 10.</summary>
        public static int ToInt(this Layers layer)
        {
            int bits = (int)layer;
            int index = 0;
            while (bits > 1)
            {
                bits >>= 1;
                index++;
            }
            return index;
        }

        public static bool Contains(this Layers layers, int bits)
        {
            return ((int)layers & bits) != 0;
        }
    }

    /// <summary>Team ids; the item team sits on the third team bit.</summary>
    public enum UnitTeamIDs
    {
        道具组 = 2,
    }

    /// <summary>What a skill or item is aimed at, as the goods and skill tables number it.</summary>
    public enum SkillTarAlliance
    {
        None = 0,
        Enemy = 1,
        Ground = 2,
    }
}
