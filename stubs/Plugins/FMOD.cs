// Stand-in for the FMOD Studio sound plugin (namespace FMOD.Studio): there is no sound device, so each
// event only keeps the state the game gave it (playing, released, volume, parameter values, 3D attributes)
// where it can be read back.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD.Studio
{
	public enum STOP_MODE
	{
		IMMEDIATE
	}

	public struct ATTRIBUTES_3D
	{
		public Vector3 position;
		public Vector3 velocity;
		public Vector3 forward;
		public Vector3 up;
	}

	public class ParameterInstance
	{
		public readonly string name;
		public float value { get; private set; }

		public ParameterInstance(string name)
		{
			this.name = name;
		}

		public void setValue(float value)
		{
			this.value = value;
		}
	}

	public class EventInstance
	{
		public readonly string path;
		public readonly Dictionary<string, ParameterInstance> parameters = new Dictionary<string, ParameterInstance>();
		public bool playing { get; private set; }
		public bool released { get; private set; }
		public float volume { get; private set; }
		public ATTRIBUTES_3D attributes { get; private set; }

		public EventInstance(string path)
		{
			this.path = path;
			volume = 1f;
		}

		public void start()
		{
			playing = true;
		}

		public void stop(STOP_MODE mode)
		{
			playing = false;
		}

		public void release()
		{
			released = true;
			StudioSystem.Events.Remove(this);
		}

		public void getParameter(string name, out ParameterInstance instance)
		{
			if (!parameters.TryGetValue(name, out instance))
			{
				instance = new ParameterInstance(name);
				parameters.Add(name, instance);
			}
		}

		public void setVolume(float volume)
		{
			this.volume = volume;
		}

		public void set3DAttributes(ATTRIBUTES_3D attributes)
		{
			this.attributes = attributes;
		}
	}

	/// <summary>The studio system: creates event instances by path and lists those not yet released.</summary>
	public static class StudioSystem
	{
		public static readonly List<EventInstance> Events = new List<EventInstance>();

		public static EventInstance GetEvent(string path)
		{
			EventInstance instance = new EventInstance(path);
			Events.Add(instance);
			return instance;
		}
	}

	public static class UnityUtil
	{
		public static ATTRIBUTES_3D to3DAttributes(GameObject go, Rigidbody rigidbody = null)
		{
			ATTRIBUTES_3D attributes = new ATTRIBUTES_3D();
			attributes.position = go.transform.position;
			attributes.forward = go.transform.forward;
			attributes.up = go.transform.up;
			if (rigidbody != null)
			{
				attributes.velocity = rigidbody.velocity;
			}
			return attributes;
		}
	}
}
