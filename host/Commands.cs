// The host's commands, shared with the tests so that they drive the game the way the start does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public static class Commands
	{
		/// <summary>Set by the start: frames keep to the clock, 60 a second, so that the game's waits on the
		/// clock take as long as its frames. The tests run frames at once.</summary>
		public static bool realTime;

		private static readonly Stopwatch s_clock = Stopwatch.StartNew();
		private static double s_nextFrame;

		public static void Frame()
		{
			if (realTime)
			{
				double wait = s_nextFrame - s_clock.Elapsed.TotalSeconds;
				if (wait > 0)
				{
					Thread.Sleep(TimeSpan.FromSeconds(wait));
				}
				s_nextFrame = Math.Max(s_nextFrame, s_clock.Elapsed.TotalSeconds) + Time.FRAME;
			}
			Engine.RunFrame();
		}

		/// <summary>Runs one command line; false if it could not be run (the reason is printed).</summary>
		public static bool Run(string line)
		{
			List<string> words = Split(line);
			if (words.Count == 0)
			{
				return false;
			}
			if (words[0] == "wait" && words.Count == 2)
			{
				Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
				return true;
			}
			if (words[0] == "show" && words.Count == 1)
			{
				Console.Write(Show());
				return true;
			}
			return Call(words[0], words.GetRange(1, words.Count - 1));
		}

		/// <summary>Runs frames for that many seconds of game time, or until the game quits.</summary>
		public static void Wait(float seconds)
		{
			int frames = (int)Math.Round(seconds / Time.FRAME);
			for (int i = 0; i < frames && !Engine.quitRequested; i++)
			{
				Frame();
			}
		}

		/// <summary>The loaded scene's name and the text of every active Text and InputField, and of every
		/// TextMesh its renderer draws (the numbers over the map).</summary>
		public static string Show()
		{
			StringBuilder text = new StringBuilder("Scene: " + Application.loadedLevelName + "\n");
			foreach (Component component in Engine.FindAll<Component>())
			{
				string shown = component is Behaviour && !((Behaviour)component).enabled ? null : component is Text ? ((Text)component).text
					: component is InputField ? ((InputField)component).text
					: component is TextMesh && component.GetComponent<Renderer>() != null && component.GetComponent<Renderer>().enabled ? ((TextMesh)component).text : null;
				if (!string.IsNullOrEmpty(shown))
				{
					text.Append("  " + component.name + ": " + shown.Replace("\n", "\\n") + "\n");
				}
			}
			return text.ToString();
		}

		/// <summary>Calls the public method on the first active component that has it with that many
		/// arguments (event data takes none: it is null); Target[N] takes the Nth such component, from 0.
		/// Between the target and the method, public properties or fields may lead to another object
		/// (Target.member.Method); a property or field in the method's place is read. A value is printed.</summary>
		public static bool Call(string target, List<string> args)
		{
			List<string> path = new List<string>(target.Split('.'));
			string methodName = path[path.Count - 1];
			string owner = path.Count > 1 ? path[0] : null;
			path = path.GetRange(1, Math.Max(path.Count - 2, 0));
			int skip = 0;
			int bracket = owner != null && owner.EndsWith("]") ? owner.LastIndexOf('[') : -1;
			if (bracket > 0)
			{
				skip = int.Parse(owner.Substring(bracket + 1, owner.Length - bracket - 2), CultureInfo.InvariantCulture);
				owner = owner.Substring(0, bracket);
			}
			foreach (MonoBehaviour behaviour in Engine.FindAll<MonoBehaviour>())
			{
				if (owner != null && owner != behaviour.name && owner != behaviour.GetType().Name)
				{
					continue;
				}
				object subject = behaviour;
				foreach (string member in path)
				{
					subject = subject == null ? null : Read(subject, member);
				}
				MethodInfo method = subject == null ? null : Find(subject.GetType(), methodName, args.Count);
				if (method == null && (subject == null || args.Count > 0 || !HasMember(subject.GetType(), methodName)))
				{
					continue;
				}
				if (skip-- > 0)
				{
					continue;
				}
				try
				{
					if (method == null)
					{
						Console.WriteLine("= " + Read(subject, methodName));
					}
					else
					{
						object result = method.Invoke(subject, Parse(method.GetParameters(), args));
						if (method.ReturnType != typeof(void))
						{
							Console.WriteLine("= " + result);
						}
					}
				}
				catch (TargetInvocationException e)
				{
					// As the engine's event system does: the exception is logged and the game goes on.
					Debug.LogException(e.InnerException);
				}
				return true;
			}
			Console.WriteLine("No active component has a public method " + target + " taking " + args.Count + " argument(s)");
			return false;
		}

		private static MethodInfo Find(Type type, string name, int argCount)
		{
			foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				if (method.Name == name && Count(method.GetParameters()) == argCount)
				{
					return method;
				}
			}
			return null;
		}

		private static bool HasMember(Type type, string name)
		{
			return type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public) != null || type.GetField(name, BindingFlags.Instance | BindingFlags.Public) != null;
		}

		private static object Read(object subject, string name)
		{
			PropertyInfo property = subject.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			if (property != null)
			{
				return property.GetValue(subject);
			}
			FieldInfo field = subject.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
			return field != null ? field.GetValue(subject) : null;
		}

		private static int Count(ParameterInfo[] parameters)
		{
			int count = 0;
			foreach (ParameterInfo parameter in parameters)
			{
				if (!typeof(BaseEventData).IsAssignableFrom(parameter.ParameterType))
				{
					count++;
				}
			}
			return count;
		}

		private static object[] Parse(ParameterInfo[] parameters, List<string> args)
		{
			object[] values = new object[parameters.Length];
			int next = 0;
			for (int i = 0; i < parameters.Length; i++)
			{
				Type type = parameters[i].ParameterType;
				if (typeof(BaseEventData).IsAssignableFrom(type))
				{
					continue;
				}
				string arg = args[next++];
				values[i] = type == typeof(string) ? arg : (type.IsEnum ? Enum.Parse(type, arg) : Convert.ChangeType(arg, type, CultureInfo.InvariantCulture));
			}
			return values;
		}

		/// <summary>Words split at spaces; "double quotes" keep spaces inside a word.</summary>
		private static List<string> Split(string line)
		{
			List<string> words = new List<string>();
			StringBuilder word = null;
			bool quoted = false;
			foreach (char c in line.Trim())
			{
				if (c == '"')
				{
					quoted = !quoted;
					word = word ?? new StringBuilder();
				}
				else if (c == ' ' && !quoted)
				{
					if (word != null)
					{
						words.Add(word.ToString());
					}
					word = null;
				}
				else
				{
					word = (word ?? new StringBuilder()).Append(c);
				}
			}
			if (word != null)
			{
				words.Add(word.ToString());
			}
			return words;
		}
	}
}
