/*
 * Serialized data for a treasure: its plunder data and the starting silver, gold and ruby amounts
 * that Treasure uses when no save exists.
 */
using UnityEngine;

namespace Dungeon
{
	// ******************************************
	public class TreasureData : ScriptableObject
	// ******************************************
	{
		public const string RESOURCE_FOLDER	= "Dungeon/Plunders/Treasures";

		[SerializeField]	PlunderData		m_plunder;
		public PlunderData	plunder			{ get { return m_plunder; } }

		[Header("Amount")]
		[SerializeField]	int				m_silver;
		public int			silver			{ get { return m_silver; } }

		[SerializeField]	int				m_gold;
		public int			gold			{ get { return m_gold; } }

		[SerializeField]	int				m_ruby;
		public int			ruby			{ get { return m_ruby; } }
	}
}
