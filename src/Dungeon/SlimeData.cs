/*
 * Describes a slime monster asset in the same shape as the rodent asset: a rarity flag, a
 * description, shared monster data, and a slime model prefab with its skin. Validate checks the
 * model, the skin and the monster data. InstantiateModel produces the skinned AnimationModel a
 * Monster uses.
 */
using UnityEngine;


namespace Dungeon
{
	public class SlimeData : ScriptableObject, MonsterInterface
	{
		[SerializeField]
		private bool m_scarce;

		[TextArea(2, 5)]
		[SerializeField]
		private string m_description;
		[SerializeField]
		private MonsterData m_monsterData;

		[Header("Model")]
		[SerializeField]
		private SlimeModel m_modelPrefab;
		[SerializeField]
		private SlimeSkin m_spriteSkin;

		public string key
		{
			get
			{
				// Combines the runtime type name and the asset name; for example, an asset named
				// Ooze gives "SlimeData:Ooze".
				return GetType().Name + ":" + name;
			}
		}
		public bool scarce
		{
			get
			{
				return m_scarce;
			}
		}
		public string description
		{
			get
			{
				return m_description;
			}
		}
		public MonsterData data
		{
			get
			{
				return m_monsterData;
			}
		}

		/// <summary>
		/// Returns false at the first failed check, after logging which part failed. The monster
		/// data is validated last, with the asset name passed along.
		/// </summary>
		public bool Validate()
		{
			if (m_modelPrefab == null)
			{
				Debug.LogError("SlimeData " + name + " model null");
				return false;
			}
			else if (!m_modelPrefab.Validate())
			{
				Debug.LogError("SlimeData " + name + " model invalid");
				return false;
			}
			else if (m_spriteSkin == null)
			{
				Debug.LogError("SlimeData " + name + " skin null");
				return false;
			}

			return m_monsterData.Validate(name);
		}
		public AnimationModel InstantiateModel()
		{
			// Creates a separate copy of the prefab on every call, skins it and puts it on the
			// small monster layer.
			SlimeModel model = Instantiate(m_modelPrefab);
			model.SetSkin(m_spriteSkin);
			model.SetLayer(MonsterData.MONSTER_SMALL_LAYER);
			return model;
		}

		string MonsterInterface.name
		{
			get
			{
				return name;
			}
		}
	}
}
