/*
 * A lazily created shared wrapper around UnityEngine.Random.Range, with float and int overloads.
 */
using UnityEngine;

namespace PRIRORIO.Battle
{
	public class RandomUtils
	{
		private static RandomUtils _instance = null;

		public RandomUtils()
		{
			
		}

		public static RandomUtils instance
		{
			get
			{
				if(_instance == null)
				{
					_instance = new RandomUtils();
				}
				return _instance;
			}
		}
		
		public float Obtain(float min, float max)
		{
			return UnityEngine.Random.Range(min, max);
		}
		
		/// <summary>
		/// The int overload excludes max, so (0, 3) returns 0, 1 or 2; the float overload can
		/// return max.
		/// </summary>
		public int Obtain(int min, int max)
		{
			return UnityEngine.Random.Range(min, max);
		}
	}
}
