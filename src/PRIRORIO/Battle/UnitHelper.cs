/*
 * Team and layer helpers that work from teamID and the Alliance flags.
 */
using System;
using SyleRel.AspectContainer;

namespace PRIRORIO.Battle
{
    public static class UnitHelper
    {
        public static bool CheckAlliance(this Unit host, Unit target, Alliance alliance)
        {
			// Ally matches the same team, Enemy matches any other team except 道具组, and Neutrality
			// matches 道具组. Any single matching flag returns true.
			if(alliance.Contains(Alliance.Ally) && target.teamID == host.teamID)
				return true;
			if(alliance.Contains(Alliance.Enemy) && target.teamID != (int)UnitTeamIDs.道具组 
			                                     && target.teamID != host.teamID)
				return true;
			
			if(alliance.Contains(Alliance.Neutrality) && target.teamID == (int)UnitTeamIDs.道具组)
				return true;
			
			return false;
        }

        public static Layers GetTeamLayer(int teamID)
        {
	        // Team layers are consecutive bits starting at Team1's index: teamID 0 gives Team1's
	        // bit and teamID 1 the next bit up.
	        return (Layers)(1 << (teamID + Layers.Team1.ToInt()));
        }
		
		public static int GetAllianceLayer(this Unit host, Alliance alliance)
		{
			int result = (int)Layers.Obstacle;

			if(alliance.Contains(Alliance.Ally) && (int)UnitTeamIDs.道具组 != host.teamID)
			    result |= (int)GetTeamLayer(host.teamID);
			    
			// The opposing team is taken as 1 - teamID, so 0 maps to 1 and 1 maps to 0. The
			// Obstacle bits are included in every result.
			if(alliance.Contains(Alliance.Enemy) &&  (int)UnitTeamIDs.道具组 != host.teamID)
			    result |= (int)GetTeamLayer(1 - host.teamID);
			    
            
			if(alliance.Contains(Alliance.Neutrality))
                result |= (int)GetTeamLayer((int)UnitTeamIDs.道具组);
			
			return result;
		}
    }
    
}
