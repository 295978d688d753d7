using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace QuareVia
{
	/// <summary>
	/// Names of the completed tutorials, kept in persistentDataPath/tutorial.txt as
	/// &lt;tutorials version="1"&gt;&lt;tutorial name="..."/&gt;&lt;/tutorials&gt;. Each new
	/// name is written at once.
	/// </summary>
	public static class TutorialSave
	{
		private const string FILE_NAME = "tutorial.txt";

		private const int SAVE_VERSION_LATEST = 1;

		private static List<string> s_completed = new List<string>();

		private static string savePath
		{
			get
			{
				return Application.persistentDataPath + "/" + FILE_NAME;
			}
		}

		public static bool CheckCompleted(string tutorialName)
		{
			return s_completed.Contains(tutorialName);
		}

		/// <summary>
		/// A name already recorded changes nothing.
		/// </summary>
		public static void AddComplete(string tutorialName)
		{
			if (!s_completed.Contains(tutorialName))
			{
				s_completed.Add(tutorialName);
				WriteSaveFile();
			}
		}

		/// <summary>
		/// Replaces the names held with the file's. A file that fails to load is deleted, and no
		/// tutorial then counts as completed.
		/// </summary>
		public static void LoadSaveFile()
		{
			s_completed.Clear();
			string path = savePath;
			if (!FileHelper.FileExists(path))
			{
				Debug.Log("Deserialize tutorial not found");
				return;
			}
			List<string> completed = null;
			try
			{
				XmlDocument doc = XmlHelper.OpenDocument(path);
				if (doc.FirstChild != null && doc.FirstChild is XmlElement)
				{
					completed = ParseXml(doc.FirstChild as XmlElement);
					if (completed == null)
					{
						Debug.LogError("Deserialize tutorial failed");
					}
				}
			}
			catch (System.Exception exception)
			{
				Debug.LogError("Deserialize tutorial exception: " + exception.Message);
				Debug.LogException(exception);
			}
			if (completed != null)
			{
				s_completed = completed;
			}
			else
			{
				FileHelper.FileDelete(path);
			}
		}

		/// <summary>
		/// Forgets every completed tutorial and deletes the file.
		/// </summary>
		public static void ClearSaveFile()
		{
			s_completed.Clear();
			FileHelper.FileDelete(savePath);
		}

		private static void WriteSaveFile()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				XmlElement xmlTutorials = doc.CreateElement("tutorials");
				XmlHelper.SetAttribute(doc, xmlTutorials, "version", SAVE_VERSION_LATEST.ToString());
				foreach (string tutorialName in s_completed)
				{
					XmlElement xmlTutorial = XmlHelper.AppendElement(doc, xmlTutorials, "tutorial");
					XmlHelper.SetAttribute(doc, xmlTutorial, "name", tutorialName);
				}
				doc.AppendChild(xmlTutorials);
				doc.Save(savePath);
			}
			catch (System.Exception exception)
			{
				Debug.LogError("Serialize tutorial exception: " + exception.Message);
				Debug.LogException(exception);
			}
		}

		/// <summary>
		/// Returns null on a wrong root name or version, or a child that is not a named tutorial
		/// element.
		/// </summary>
		private static List<string> ParseXml(XmlElement xmlTutorials)
		{
			if (xmlTutorials.Name != "tutorials")
			{
				Debug.LogError("TutorialSave root name mismatch: " + xmlTutorials.Name + "!=tutorials");
				return null;
			}
			int version;
			if (!XmlHelper.GetAttributeInt(xmlTutorials, "version", out version) || version != SAVE_VERSION_LATEST)
			{
				Debug.LogError("TutorialSave version mismatch: " + version + "!=" + SAVE_VERSION_LATEST);
				return null;
			}
			List<string> completed = new List<string>();
			foreach (XmlNode node in xmlTutorials.ChildNodes)
			{
				string tutorialName;
				if (!(node is XmlElement) || node.Name != "tutorial" || !XmlHelper.GetAttributeString(node as XmlElement, "name", out tutorialName))
				{
					Debug.LogError("TutorialSave tutorial element invalid: " + node.Name);
					return null;
				}
				completed.Add(tutorialName);
			}
			return completed;
		}
	}
}
