/*
 * Loads the data assets for one item type from a Resources folder and builds items from them
 * through a supplied delegate. T is the item class and D its data asset class. T's name is used in
 * log messages and to check save records. An instance is registered with Plunder as a factory.
 * LoadData fills a name-to-asset table, and the three Get methods then hand an asset, and a save
 * when restoring, to the delegate to build the item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dungeon
{
    //-------------------------------------------------------------------------
    // PLUNDER ASSET FACTORY
    //-------------------------------------------------------------------------
    public class PlunderResource<T, D> : PlunderFactory
        where T : Plunder
        where D : ScriptableObject
    {
        //---------------------------------------------------------------------
        // DELEGATES
        //---------------------------------------------------------------------
        public delegate T Factory(ScriptableObject data, PlunderSave save);

        //---------------------------------------------------------------------
        // DATA FIELDS
        //---------------------------------------------------------------------
        private string m_resourcePath;
        /// <summary>
        /// Called with a null save for fresh items and with the save record when restoring.
        /// </summary>
        private Factory m_factory;

        //---------------------------------------------------------------------
        // WORKING FIELDS
        //---------------------------------------------------------------------
        private Dictionary<string, D> m_dataByName = new Dictionary<string, D>();

        //---------------------------------------------------------------------
        // CONSTRUCTOR
        //---------------------------------------------------------------------
        public PlunderResource(Factory factory, string path)
        {
            m_resourcePath = path;
            m_factory = factory;

            // Bad arguments are only logged, and the object is still built. Later calls then log
            // again and return null.
            if (string.IsNullOrEmpty(m_resourcePath))
            {
                Debug.LogError(typeof(T).Name + " resource path missing");
            }

            if (m_factory == null)
            {
                Debug.LogError(typeof(T).Name + " resource factory missing");
            }
        }

        //---------------------------------------------------------------------
        // PlunderFactory
        //---------------------------------------------------------------------
        public void LoadData()
        {
            if (!string.IsNullOrEmpty(m_resourcePath))
            {
                D[] list = Resources.LoadAll<D>(m_resourcePath);

                foreach (D data in list)
                {
                    // Keys are asset names. Two assets with the same name, or a second call to
                    // LoadData, make Dictionary.Add throw an ArgumentException.
                    m_dataByName.Add(data.name, data);
                }

                // An empty folder is logged but leaves the table empty, so every later lookup
                // fails.
                if (m_dataByName.Count < 1)
                {
                    Debug.LogError(typeof(T).Name + " no resource at: " + m_resourcePath);
                }
            }
            else
            {
                Debug.LogError(typeof(T).Name + " resource path missing");
            }
        }

        public Plunder GetByName(string variant)
        {
            if (string.IsNullOrEmpty(variant))
            {
                Debug.LogError(typeof(T).Name + " resource variant empty");
            }
            else
            if (!m_dataByName.ContainsKey(variant))
            {
                Debug.LogError(typeof(T).Name + " resource missing: " + variant);
            }
            else
            {
                // Looks the asset up by name, then builds it exactly as GetByData would, with no
                // save.
                return GetByData(m_dataByName[variant]);
            }
            return null;
        }

        public Plunder GetByData(ScriptableObject data)
        {
            if (data == null)
            {
                Debug.LogError(typeof(T).Name + " resource data missing");
            }
            else
            if (m_factory == null)
            {
                Debug.LogError(typeof(T).Name + " resource factory missing");
            }
            else
            {
                // The asset type is not checked here; the delegate rejects anything that is not
                // its data class.
                return m_factory(data, null);
            }
            return null;
        }

        public Plunder GetBySave(PlunderSave save)
        {
            if (save == null)
            {
                Debug.LogError(typeof(T).Name + " resource save missing");
            }
            else
            if (m_factory == null)
            {
                Debug.LogError(typeof(T).Name + " resource factory missing");
            }
            else
            if (string.IsNullOrEmpty(save.type))
            {
                Debug.LogError(typeof(T).Name + " resource save type empty");
            }
            else
            if (save.type != typeof(T).Name)
            {
                Debug.LogError(typeof(T).Name + " resource save type mismatch: " + save.type);
            }
            else
            if (string.IsNullOrEmpty(save.variant))
            {
                Debug.LogError(typeof(T).Name + " resource save variant empty");
            }
            else
            if (!m_dataByName.ContainsKey(save.variant))
            {
                Debug.LogError(typeof(T).Name + " resource save variant missing: " + save.variant);
            }
            else
            {
                // Reached only when the save names this exact item type and a loaded variant. The
                // delegate then restores state from the save.
                return m_factory(m_dataByName[save.variant], save);
            }
            return null;
        }
    }
}
