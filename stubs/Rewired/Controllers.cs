// Stand-in for the Rewired input plugin: controllers, joysticks and their extensions, controller templates.
using UnityEngine;

namespace Rewired
{
	public class Controller
	{
		public readonly string name;
		private readonly ControllerExtensions.ControllerExtension extension;

		public Controller(string name, ControllerExtensions.ControllerExtension extension = null)
		{
			this.name = name;
			this.extension = extension;
		}

		public T GetExtension<T>() where T : class
		{
			return extension as T;
		}
	}

	/// <summary>A pad plugged in by the launcher or a test, e.g. new Joystick("Sony DualSense", new DualSenseExtension()).</summary>
	public class Joystick : Controller
	{
		public Joystick(string name, ControllerExtensions.ControllerExtension extension = null) : base(name, extension)
		{
		}
	}

	public interface IControllerTemplate
	{
	}

	public interface IControllerTemplateAxis
	{
	}
}

namespace Rewired.ControllerExtensions
{
	/// <summary>The light bar of a Sony pad keeps the colour last set.</summary>
	public abstract class ControllerExtension
	{
		public Color lightColor { get; private set; }

		/// <summary>
		/// This only stores the colour, whereas Rewired lights the pad's bar.
		/// </summary>
		public void SetLightColor(Color color)
		{
			lightColor = color;
		}
	}

	public interface IDualShock4Extension
	{
		void SetLightColor(Color color);
	}

	public class DualShock4Extension : ControllerExtension, IDualShock4Extension
	{
	}

	public class DualSenseExtension : ControllerExtension
	{
	}
}
