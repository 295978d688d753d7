/*
 * Defines a monster list asset. GetListItems returns only the entries that implement
 * MonsterInterface and skips others, and the interface's name is the asset's own name.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Dungeon
{
	public class MonsterList : ScriptableObject, MonsterListInterface
	{
		public const string RESOURCE_FOLDER = "Dungeon/Monsters";

		[SerializeField]
		private string m_listName;
		[SerializeField]
		private List<ScriptableObject> m_monsters;

		public string listName
		{
			get
			{
				return m_listName;
			}
		}

		public List<MonsterInterface> GetListItems()
		{
			List<MonsterInterface> monsters = new List<MonsterInterface>();
			foreach (ScriptableObject monster in m_monsters)
			{
				if (monster is MonsterInterface)
				{
					monsters.Add(monster as MonsterInterface);
				}
			}
			return monsters;
		}

		string MonsterListInterface.name
		{
			get
			{
				return name;
			}
		}
	}
}
