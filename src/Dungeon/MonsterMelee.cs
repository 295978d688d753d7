/*
 * Holds inspector data for one monster attack: the assault, an optional boost, a chance weight, a
 * base number of uses and an animation name. GetMelee turns the data into a Melee through
 * Melee.Create; for null data it logs an error and returns null.
 */
using UnityEngine;

namespace Dungeon
{
	[System.Serializable]
	public class MonsterMelee
	{
		[Header("Assault")]
		[SerializeField]
		private AssaultData m_assault;
		[SerializeField]
		private BoostData m_boost;

		[Header("Use")]
		[SerializeField]
		private int m_chanceMax;
		[SerializeField]
		private int m_baseUses;

		[Header("Animation")]
		[SerializeField]
		private string m_animation;

		public AssaultData assault
		{
			get
			{
				return m_assault;
			}
		}
		public BoostData boost
		{
			get
			{
				return m_boost;
			}
		}
		public int chanceMax
		{
			get
			{
				return m_chanceMax;
			}
		}
		public int baseUses
		{
			get
			{
				return m_baseUses;
			}
		}
		public string animation
		{
			get
			{
				return m_animation;
			}
		}

		public static Melee GetMelee(MonsterMelee data)
		{
			if (data != null)
			{
				return Melee.Create(data);
			}
			Debug.LogError("Melee data null");
			return null;
		}
	}
}
