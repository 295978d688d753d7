// Runs the game as the start does, for the tests: a fresh engine, static state and save folder for
// each test, the shipped scenes and data, frames until a state is reached, and handlers called as the
// host calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dungeon.Tests
{
	public sealed class Game : IDisposable
	{
		public readonly string saveFolder;
		public readonly List<string> errors = new List<string>();
		public readonly List<string> logs = new List<string>();

		/// <summary>A new run; with a save folder given, the run starts on the files already in it.</summary>
		public Game(string saveFolder = null)
		{
			this.saveFolder = saveFolder ?? Directory.CreateTempSubdirectory("dungeon").FullName;
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", this.saveFolder);
			Engine.Reset();
			ResetStatics(typeof(Master).Assembly);
			// The audio stand-in's volumes, playlists and sounds, emptied as in a new process.
			foreach (FieldInfo field in typeof(DarkTonic.MasterAudio.MasterAudio).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				(field.GetValue(null) as IDictionary)?.Clear();
				(field.GetValue(null) as IList)?.Clear();
			}
			Application.logMessageReceived += Logged;
		}

		public void Dispose()
		{
			Application.logMessageReceived -= Logged;
		}

		private void Logged(string condition, string stackTrace, LogType type)
		{
			logs.Add(condition);
			if (type == LogType.Error || type == LogType.Exception)
			{
				errors.Add(condition);
			}
		}

		private static List<KeyValuePair<FieldInfo, object>> s_firstStatics;

		/// <summary>Static fields back to their first values, as in a new process: the values are read
		/// once, before any test has run the game; an empty collection is replaced by a new empty one.</summary>
		private static void ResetStatics(Assembly assembly)
		{
			if (s_firstStatics == null)
			{
				s_firstStatics = new List<KeyValuePair<FieldInfo, object>>();
				foreach (Type type in assembly.GetTypes())
				{
					if (type.IsGenericTypeDefinition)
					{
						continue;
					}
					RuntimeHelpers.RunClassConstructor(type.TypeHandle);
					foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!field.IsLiteral && !field.IsInitOnly)
						{
							s_firstStatics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
						}
					}
				}
			}
			foreach (KeyValuePair<FieldInfo, object> first in s_firstStatics)
			{
				object value = first.Value;
				if (value is ICollection && !(value is Array) && ((ICollection)value).Count == 0)
				{
					value = Activator.CreateInstance(value.GetType());
				}
				first.Key.SetValue(null, value);
			}
		}

		public string scene { get { return Application.loadedLevelName; } }

		/// <summary>Boots the first scene and runs until the named scene is loaded and settled.</summary>
		public Game Boot(string untilScene = "Title")
		{
			Engine.LoadFirstScene(Program.FIRST_SCENE);
			RunUntilScene(untilScene);
			return this;
		}

		/// <summary>Runs frames until the condition holds; fails past the bound.</summary>
		public void RunUntil(Func<bool> condition, int maxFrames = 3000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition())
				{
					return;
				}
				Engine.RunFrame();
			}
			Assert.Fail("Not reached in " + maxFrames + " frames; scene " + scene + "; errors: " + string.Join(" | ", errors));
		}

		/// <summary>Runs until the scene is loaded and its transition has ended; the intro is skipped.</summary>
		public void RunUntilScene(string name)
		{
			RunUntil(() =>
			{
				if (scene == "Intro" && name != "Intro" && !QuareVia.InterfaceStack.inTransition)
				{
					Do("IntroScene.ButtonSkip");
				}
				return scene == name && !QuareVia.InterfaceStack.inTransition;
			});
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Engine.RunFrame();
			}
		}

		/// <summary>A command as the host takes it, then one frame.</summary>
		public void Do(string command)
		{
			Assert.True(Commands.Run(command), "Command not run: " + command);
			Engine.RunFrame();
		}

		public string Show()
		{
			return Commands.Show();
		}

		public T Find<T>() where T : class
		{
			List<T> found = Engine.FindAll<T>();
			return found.Count > 0 ? found[0] : null;
		}

		public string SaveFile(string name)
		{
			return File.ReadAllText(Path.Combine(saveFolder, name));
		}
	}
}
