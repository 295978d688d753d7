/*
 * Base for decor map pieces. It records each registered instance in a static list shared by all
 * decor, and a per-instance flag makes repeated add or remove calls do nothing.
 */
namespace Dungeon
{
    using QuareVia;
    using System.Collections.Generic;
    using UnityEngine;
    public abstract class Decor : Piece
    {
        private static List<Decor> s_decors = new List<Decor>();
        /// <summary>
        /// True only while this instance is in s_decors. This lets ListAdd and ListRemove be called
        /// any number of times without duplicating or missing entries.
        /// </summary>
        private bool m_decorAdded = false;

        protected Decor() {}

        protected void InitializeDecor(string name, Int2 pos)
        {
            InitializePiece(name, pos);
        }

        protected override void Release()
        {
            base.Release();
        }

        protected override void ListAdd()
        {
            if (!m_decorAdded)
            {
                s_decors.Add(this);
                m_decorAdded = true;
                base.ListAdd();
            }
        }

        protected override void ListRemove()
        {
            if (m_decorAdded)
            {
                base.ListRemove();
                s_decors.Remove(this);
                m_decorAdded = false;
            }
        }
    }
}
