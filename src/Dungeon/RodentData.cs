/*
 * Describes a rodent monster asset: a rarity flag, a description, shared monster data, and a model
 * prefab with its skin. Validate checks the model, the skin and the monster data. InstantiateModel
 * produces the AnimationModel that Monster parents under its render object and destroys on
 * release.
 */
using UnityEngine;

namespace Dungeon
{
	public class RodentData : ScriptableObject, MonsterInterface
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
		private RodentModel m_modelPrefab;
		[SerializeField]
		private RodentSkin m_spriteSkin;

		public string key
		{
			get
			{
				// Combines the runtime type name and the asset name; for example, an asset named
				// Rat gives "RodentData:Rat".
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
		/// Checks run in order, and the first failure logs an error and returns false. The monster
		/// data is checked only after the model and skin pass.
		/// </summary>
		public bool Validate()
		{
			if (m_modelPrefab == null)
			{
				Debug.LogError("RodentData " + name + " model null");
				return false;
			}
			else if (!m_modelPrefab.Validate())
			{
				Debug.LogError("RodentData " + name + " model invalid");
				return false;
			}
			else if (m_spriteSkin == null)
			{
				Debug.LogError("RodentData " + name + " skin null");
				return false;
			}

			return m_monsterData.Validate(name);
		}
		public AnimationModel InstantiateModel()
		{
			// Each call makes a new copy of the prefab, sets its skin and places it on the small
			// monster layer.
			RodentModel model = Instantiate(m_modelPrefab);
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
