using UnityEngine;

using System.Collections.Generic;

using QuareVia;

namespace Dungeon
{
	[System.Serializable]
	public class MonsterData
	{
		public const string RESOURCE_FOLDER = "Dungeon/Monsters";

		public const string MONSTER_SMALL_LAYER = "Small";
		public const string MONSTER_MEDIUM_LAYER = "Medium";
		public const string MONSTER_LARGE_LAYER = "Large";

		[Header("Monster")]
		[SerializeField]
		private string m_display;
		[SerializeField]
		private float m_scale;
		[SerializeField]
		private float m_radius;

		[Header("Audio")]
		[SerializeField]
		private string m_stepAudio;

		[Header("Traits")]
		[SerializeField]
		private int m_experience;
		[SerializeField]
		private List<TraitTune> m_traitTunes;

		[Header("Assaults")]
		[SerializeField]
		private List<MonsterMelee> m_assaults;

		[Header("Drops")]
		[SerializeField]
		private int m_dropPercent;
		[SerializeField]
		private List<ScriptableObject> m_drops;

		public string display
		{
			get
			{
				return m_display;
			}
		}
		public int experience
		{
			get
			{
				return m_experience;
			}
		}
		public float scale
		{
			get
			{
				return m_scale;
			}
		}
		public float radius
		{
			get
			{
				return m_radius;
			}
		}
		public string stepAudio
		{
			get
			{
				return m_stepAudio;
			}
		}

		/// <summary>
		/// Requires a display name, positive experience and at least one assault. Stops at the
		/// first failure and logs it.
		/// </summary>
		public bool Validate(string name)
		{
			if (string.IsNullOrEmpty(m_display))
			{
				Debug.LogError("MonsterData " + name + " display name empty");
				return false;
			}
			else if (m_experience <= 0)
			{
				Debug.LogError("MonsterData " + name + " experience zero");
				return false;
			}
			else if (m_assaults == null || m_assaults.Count < 1)
			{
				Debug.LogError("MonsterData " + name + " assaults empty");
				return false;
			}
			return true;
		}

		public Attributes GetTraits()
		{
			Attributes traits = new Attributes();
			traits.TuneTraits(m_traitTunes);
			return traits;
		}

		public List<Melee> GetMelees()
		{
			List<Melee> melees = new List<Melee>();
			// One Melee per assault entry, kept in inspector order.
			for (int i = 0; i < m_assaults.Count; ++i)
			{
				MonsterMelee assault = m_assaults[i];
				Melee melee = MonsterMelee.GetMelee(assault);
				melees.Add(melee);
			}
			return melees;
		}

		/// <summary>
		/// m_dropPercent is a percentage against a roll of 0-99: 25 drops on 25 of 100 rolls, 0
		/// never, 100 or more always. The item is then picked uniformly from m_drops.
		/// </summary>
		public Plunder GetDrop()
		{
			Plunder drop = null;
			int dropRoll = Random.Range(0, 100);
			if (dropRoll < m_dropPercent && m_drops.Count > 0)
			{
				int index = Random.Range(0, m_drops.Count);
				drop = Plunder.GetByData(m_drops[index]);
			}

			return drop;
		}
	}
}
