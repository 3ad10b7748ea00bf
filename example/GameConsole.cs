using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The typed commands of the start: click, set, get, wait, key, axis, show, focus, quit.
	/// Boot() starts the game once; Execute(line) runs one command and returns what it printed,
	/// the Debug.Log lines of its frames included.
	/// </summary>
	public static class GameConsole
	{
		static readonly StringBuilder output = new StringBuilder();
		static bool booted;
		static bool quit;

		/// <summary>True after `quit` or once the game called Application.Quit.</summary>
		public static bool Ended
		{
			get { return quit || EngineHost.QuitRequested; }
		}

		/// <summary>Builds the first scene, registers the scenes and prefabs, loads "Menu" and runs its first
		/// frames. Returns the log lines; a second call does nothing.</summary>
		public static string Boot()
		{
			if (!booted)
			{
				booted = true;
				EngineHost.LogHandler = Log;
				EngineHost.BuildScene(GameData.Build);
				Scenes.Register();
				Application.LoadLevel("Menu");
				for (int i = 0; i < 3; i++)
				{
					EngineHost.Frame();
				}
			}
			return Take();
		}

		static void Log(LogType type, string message)
		{
			string prefix = type == LogType.Warning ? "[warning] " : type == LogType.Log ? "[log] " : "[error] ";
			Print(prefix + message);
		}

		static void Print(string line)
		{
			output.Append(line).Append('\n');
		}

		static string Take()
		{
			string text = output.ToString();
			output.Clear();
			return text;
		}

		/// <summary>Ends the game as closing the app does (OnApplicationQuit goes to every script).</summary>
		public static string Quit()
		{
			quit = true;
			Application.Quit();
			return Take();
		}

		/// <summary>Runs one command line; returns its output lines ("" for a blank or comment line).</summary>
		public static string Execute(string line)
		{
			int hash = line.IndexOf('#');
			if (hash >= 0)
			{
				line = line.Substring(0, hash);
			}
			line = line.Trim();
			if (line.Length > 0)
			{
				try
				{
					Run(line);
				}
				catch (Exception e)
				{
					if (e is TargetInvocationException && e.InnerException != null)
					{
						e = e.InnerException;
					}
					Print("error: " + e.GetType().Name + ": " + e.Message);
				}
			}
			return Take();
		}

		static void Run(string line)
		{
			string[] words = line.Split((char[])null, 4, StringSplitOptions.RemoveEmptyEntries);
			string command = words[0].ToLowerInvariant();
			switch (command)
			{
				case "click":
				case "set":
				case "get":
					Member(command, words);
					break;
				case "wait":
					EngineHost.Run(Number(words, 1));
					break;
				case "key":
					EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), Word(words, 1), true));
					EngineHost.Frame();
					break;
				case "axis":
					EngineHost.SetAxis(Word(words, 1), Number(words, 2));
					break;
				case "show":
					Show(words.Length > 1 ? line.Substring(words[0].Length).Trim() : null);
					break;
				case "focus":
					EngineHost.SendFocus(bool.Parse(Word(words, 1)));
					EngineHost.Frame();
					break;
				case "quit":
					Quit();
					break;
				default:
					Print("error: unknown command " + words[0]);
					break;
			}
		}

		static string Word(string[] words, int index)
		{
			if (index >= words.Length)
			{
				throw new ArgumentException("missing argument " + index);
			}
			return words[index];
		}

		static float Number(string[] words, int index)
		{
			return float.Parse(Word(words, index).Split(' ')[0], CultureInfo.InvariantCulture);
		}

		// click OBJECT Component.Method [ARG] / set OBJECT Component.member VALUE / get OBJECT Component.member
		static void Member(string command, string[] words)
		{
			string objectName = Word(words, 1);
			string path = Word(words, 2);
			string argument = words.Length > 3 ? words[3] : null;

			int dot = path.IndexOf('.');
			if (dot < 0)
			{
				Print("error: expected Component.member, not " + path);
				return;
			}
			string typeName = path.Substring(0, dot);
			string[] members = path.Substring(dot + 1).Split('.');

			object target = Target(objectName, typeName, members[0]);
			if (target == null)
			{
				return;
			}
			for (int i = 0; i < members.Length - 1; i++)
			{
				target = GetValue(target, members[i]);
				if (target == null)
				{
					Print("error: " + typeName + "." + members[i] + " is null or missing");
					return;
				}
			}
			string last = members[members.Length - 1];

			if (command == "click")
			{
				Click(target, last, argument);
			}
			else if (command == "get")
			{
				if (Find(TypeOf(target), last) == null && !(target is IEnumerable))
				{
					Print("error: no member " + last + " on " + TypeOf(target).Name);
					return;
				}
				Print(path + " = " + Format(GetValue(target, last)));
			}
			else
			{
				SetValue(target, last, argument ?? "");
			}
		}

		// The component so named on the object, or the object itself for "GameObject"; with no such object, a
		// class of that name: the one instance it keeps in a static Instance property, else the class itself (a
		// Type) when the member is one of its static members.
		static object Target(string objectName, string typeName, string member)
		{
			GameObject go = EngineHost.Find(objectName);
			if (go == null)
			{
				Type type = FindType(typeName);
				if (type != null && !typeof(Component).IsAssignableFrom(type))
				{
					PropertyInfo instance = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
					if (instance != null)
					{
						return instance.GetValue(null, null);
					}
					if (type.GetMember(member, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).Length > 0)
					{
						return type;
					}
				}
				Print("error: no object " + objectName);
				return null;
			}
			if (typeName == "GameObject")
			{
				return go;
			}
			foreach (Component c in go.GetComponents<Component>())
			{
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					if (t.Name == typeName)
					{
						return c;
					}
				}
			}
			Print("error: no component " + typeName + " on " + objectName);
			return null;
		}

		static Type FindType(string name)
		{
			foreach (Assembly assembly in new Assembly[] { typeof(GameLogic).Assembly, typeof(GameObject).Assembly })
			{
				foreach (Type type in assembly.GetTypes())
				{
					if (type.Name == name && type.IsPublic)
					{
						return type;
					}
				}
			}
			return null;
		}

		static Type TypeOf(object target)
		{
			return target is Type ? (Type)target : target.GetType();
		}

		const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

		static MemberInfo Find(Type type, string name)
		{
			MemberInfo[] found = type.GetMember(name, MemberTypes.Field | MemberTypes.Property, Flags);
			return found.Length > 0 ? found[0] : null;
		}

		// A member's value; of a list without that member, the list of its elements' values.
		static object GetValue(object target, string name)
		{
			MemberInfo member = Find(TypeOf(target), name);
			if (member == null && target is IEnumerable && !(target is string))
			{
				List<object> values = new List<object>();
				foreach (object item in (IEnumerable)target)
				{
					values.Add(item == null ? null : GetValue(item, name));
				}
				return values;
			}
			if (member is FieldInfo)
			{
				return ((FieldInfo)member).GetValue(target);
			}
			if (member is PropertyInfo)
			{
				return ((PropertyInfo)member).GetValue(target, null);
			}
			return null;
		}

		static void SetValue(object target, string name, string text)
		{
			MemberInfo member = Find(TypeOf(target), name);
			FieldInfo field = member as FieldInfo;
			PropertyInfo property = member as PropertyInfo;
			if (field == null && (property == null || !property.CanWrite))
			{
				Print("error: no settable member " + name + " on " + TypeOf(target).Name);
				return;
			}
			object value;
			Type type = field != null ? field.FieldType : property.PropertyType;
			if (!Convert(text, type, out value))
			{
				Print("error: cannot make a " + type.Name + " of '" + text + "'");
				return;
			}
			if (field != null)
			{
				field.SetValue(target, value);
			}
			else
			{
				property.SetValue(target, value, null);
			}
		}

		// Calls the public method as a UI button does (its missing optional arguments take their defaults),
		// then runs one frame.
		static void Click(object target, string name, string argument)
		{
			int count = argument == null ? 0 : 1;
			foreach (MethodInfo method in TypeOf(target).GetMethods(Flags))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (method.Name != name || parameters.Length < count || (parameters.Length > count && !parameters[count].IsOptional))
				{
					continue;
				}
				object[] values = new object[parameters.Length];
				for (int i = count; i < parameters.Length; i++)
				{
					values[i] = parameters[i].DefaultValue;
				}
				if (count == 1 && !Convert(argument, parameters[0].ParameterType, out values[0]))
				{
					continue;
				}
				method.Invoke(method.IsStatic ? null : target, values);
				EngineHost.Frame();
				return;
			}
			Print("error: no public method " + name + (argument == null ? "()" : "(" + argument + ")") + " on " + TypeOf(target).Name);
		}

		// Text to a value of the type: numbers, true/false, enum names, text, the named GameObject or its
		// component, or a type made from an int, float or string (as ProtectedInt is).
		static bool Convert(string text, Type type, out object value)
		{
			value = null;
			try
			{
				if (type == typeof(string))
				{
					value = text;
				}
				else if (type.IsEnum)
				{
					value = Enum.Parse(type, text, true);
				}
				else if (type == typeof(bool))
				{
					value = bool.Parse(text);
				}
				else if (type.IsPrimitive)
				{
					value = System.Convert.ChangeType(double.Parse(text, CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
				}
				else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				{
					GameObject go = EngineHost.Find(text);
					if (go == null)
					{
						return false;
					}
					value = type == typeof(GameObject) ? (object)go : go.GetComponent(type);
				}
				else
				{
					foreach (Type from in new Type[] { typeof(int), typeof(float), typeof(string) })
					{
						MethodInfo implicitOp = type.GetMethod("op_Implicit", new Type[] { from });
						object source;
						if (implicitOp != null && implicitOp.ReturnType == type && Convert(text, from, out source))
						{
							value = implicitOp.Invoke(null, new object[] { source });
							return true;
						}
					}
					return false;
				}
			}
			catch (FormatException)
			{
				return false;
			}
			catch (ArgumentException)
			{
				return false;
			}
			catch (OverflowException)
			{
				return false;
			}
			return value != null;
		}

		static string Format(object value)
		{
			if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null))
			{
				return "null";
			}
			if (value is UnityEngine.Object)
			{
				return ((UnityEngine.Object)value).name;
			}
			if (value is string)
			{
				return ((string)value).Replace("\n", "\\n");
			}
			if (value is IEnumerable)
			{
				List<string> items = new List<string>();
				foreach (object item in (IEnumerable)value)
				{
					items.Add(Format(item));
				}
				return string.Join(", ", items);
			}
			if (value is IFormattable)
			{
				return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
			}
			return value.ToString();
		}

		// show [OBJECT]: every active Text under the object (under every root without one) as "path = text".
		static void Show(string objectName)
		{
			if (objectName == null)
			{
				foreach (GameObject root in EngineHost.Roots())
				{
					Show(root, root.name);
				}
				return;
			}
			GameObject go = EngineHost.Find(objectName);
			if (go == null)
			{
				Print("error: no object " + objectName);
				return;
			}
			string path = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
			{
				path = t.name + "/" + path;
			}
			Show(go, path);
		}

		static void Show(GameObject go, string path)
		{
			if (!go.activeInHierarchy)
			{
				return;
			}
			Text text = go.GetComponent<Text>();
			if (text != null && text.enabled)
			{
				Print(path + " = " + Format(text.text ?? ""));
			}
			foreach (Transform child in go.transform)
			{
				Show(child.gameObject, path + "/" + child.name);
			}
		}
	}
}
