/*
 * Base class for named game objects that can register in a shared static list, so that
 * DestroyThings can release all of them at once.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Dungeon
{
	// ************
	public abstract class Thing
	// ************
	{
		public enum BoolHit { MISS, HIT, CRITICAL }

		// THING
		// -----
		static private List<Thing>	s_things	= new List<Thing>();
		string	m_name;	public string name		{ get { return m_name; } }
		bool	m_thingAdded;

        /// <summary>
        /// Walks backwards because Release removes each entry from the list during the loop.
        /// </summary>
        static public void DestroyThings()
        {
			for (int t = s_things.Count - 1; t >= 0; t--)
				s_things[t].Release();
        }

		// THING INTERFACE
		// ---------------
		protected void InitializeThing(string name)		{ m_name = (name != null) ? name : "Thing"; }

		virtual protected void Release()				{ ListRemove(); }
		virtual protected void  ListAdd()
		{
			// The flag keeps an object from being listed twice, or removed when it is not listed.
			if (!m_thingAdded)
			{
				s_things.Add(this);
				m_thingAdded	= true;
			}
		}

		virtual protected void  ListRemove()
		{
			if (m_thingAdded)
			{
				s_things.Remove(this);
				m_thingAdded	= false;
			}
		}

		// Use negative value to reduce hp
		public virtual void  UpdateHitPoints(int points)
		{
			// The default only logs an error; subclasses that take damage override it.
			Debug.LogError(m_name + " takes no damage: " + GetType());
		}

	}
}
