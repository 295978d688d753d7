/*
 * Holds four tutorial strings entered in the Unity inspector on a scene component and exposes each
 * through a read-only property, so code can read them but only serialization sets them.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dungeon
{
	public class MapTutorialData : MonoBehaviour
	{
		[SerializeField]
		private string m_firstDungeonTutorial = null;
		[SerializeField]
		private string m_randomDungeonTutorial = null;
		[SerializeField]
		private string m_graduationTutorial = null;
		[SerializeField]
		private string m_toAcademyTutorial = null;

		/// <summary>
		/// Returns the stored field with no fallback, so an unset value reaches callers unchanged.
		/// </summary>
		public string firstDungeonTutorial
		{
			get
			{
				return m_firstDungeonTutorial;
			}
		}

		public string randomDungeonTutorial
		{
			get
			{
				return m_randomDungeonTutorial;
			}
		}

		public string graduationTutorial
		{
			get
			{
				return m_graduationTutorial;
			}
		}

		public string toAcademyTutorial
		{
			get
			{
				return m_toAcademyTutorial;
			}
		}


	} //class MapTutorialData
} //namespace Dungeon
