// Stand-in for the Gecko HTML engine: its component layer (XPCOM interfaces, strings, preferences, the script
// context). Objects of the stand-in DOM are their own interface objects; scripts run in a script interpreter (Jint).
using System;
using Gecko.Interop;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Proxies;

namespace Gecko
{
	public interface nsISupports { }
	public interface nsIDOMNode : nsISupports { }
	public interface nsIDOMElement : nsIDOMNode { }
	public interface nsIDOMDocument : nsIDOMNode { }
	public interface nsIDOMRange : nsISupports { }
	public interface mozIDOMWindow : nsISupports { }
	public interface mozIDOMWindowProxy : nsISupports { }
	public interface nsIURI : nsISupports { }
	public interface nsIRequest : nsISupports { }
	public interface nsIWebProgress : nsISupports { }

	[ComImport, Guid("1c773b30-d1cf-11d2-bd95-00805f8ae3f4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface nsIDOMEventTarget : nsISupports
	{
		void AddEventListener(nsAString type, nsIDOMEventListener listener, bool useCapture, bool wantsUntrusted, int argc);
		void RemoveEventListener(nsAString type, nsIDOMEventListener listener, bool useCapture);
	}

	public interface nsISelection : nsISupports
	{
		void Modify(nsAString alter, nsAString direction, nsAString granularity);
	}

	public interface nsISelectionPrivate : nsISupports
	{
		void AddSelectionListener(nsISelectionListener listener);
		void RemoveSelectionListener(nsISelectionListener listener);
		bool GetInterlinePositionAttribute();
	}

	public interface nsISelectionListener : nsISupports
	{
		void NotifySelectionChanged(nsIDOMDocument doc, nsISelection sel, short reason);
	}

	public interface nsIWebBrowserFocus : nsISupports
	{
		void SetFocusedElementAttribute(nsIDOMElement element);
		nsIDOMElement GetFocusedElementAttribute();
		mozIDOMWindowProxy GetFocusedWindowAttribute();
		void Activate();
		void Deactivate();
	}

	public interface nsIBaseWindow : nsISupports
	{
		void SetVisibilityAttribute(bool visible);
	}

	public interface nsIDocShell : nsISupports
	{
		uint GetBusyFlagsAttribute();
		nsIContentViewer GetContentViewerAttribute();
	}

	public interface nsIContentViewer : nsISupports
	{
		void SetFullZoomAttribute(float zoom);
	}

	[ComImport, Guid("841387c8-72e6-484b-9296-bf6eea80d58a"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface nsIPrintSettingsService : nsISupports
	{
		nsIPrintSettings GetGlobalPrintSettingsAttribute();
	}

	public interface nsIPrintSettings : nsISupports
	{
		void SetPrintBGColorsAttribute(bool value);
		void SetPrintBGImagesAttribute(bool value);
		void SetHeaderStrRightAttribute(nsAString value);
	}

	public interface nsIWebBrowserPrint : nsISupports
	{
		void Print(nsIPrintSettings settings, nsIWebProgressListener listener);
	}

	[ComImport, Guid("47ffb9d7-f6f4-4d83-a0b4-f5e8f58c1ec3"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface nsITextInputProcessor : nsISupports
	{
		bool BeginInputTransaction(mozIDOMWindow window, nsITextInputProcessorCallback callback);
		bool Keydown(Gecko.Interop.nsIDOMEvent keyEvent, uint keyFlags, int optionalArgc);
		bool Keyup(Gecko.Interop.nsIDOMEvent keyEvent, uint keyFlags, int optionalArgc);
	}

	public interface nsITextInputProcessorCallback : nsISupports { }

	public interface nsITextInputProcessorNotification : nsISupports { }

	public interface nsIMemory : nsISupports
	{
		void HeapMinimize(bool immediate);
	}

	public interface nsIWebProgressListener : nsISupports
	{
		void OnStateChange(nsIWebProgress aWebProgress, nsIRequest aRequest, uint aStateFlags, int aStatus);
	}

	public class nsIFile
	{
		internal nsIFile(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }

		public void Append(nsAString name) => Path = System.IO.Path.Combine(Path, name.ToString());

		public nsIFile Clone() => new nsIFile(Path);
	}

	/// <summary>A string handed to the engine.</summary>
	public class nsAString : IDisposable
	{
		private string m_value;

		public nsAString()
		{
			m_value = "";
		}

		public nsAString(string value)
		{
			m_value = value ?? "";
		}

		public void SetData(string value) => m_value = value ?? "";

		public override string ToString() => m_value;

		public void Dispose()
		{
		}
	}

	public static class Xpcom
	{
		/// <summary>The stand-in needs no start-up, so it is always ready.</summary>
		public static bool IsInitialized => true;

		public static bool IsDotNet => Type.GetType("Mono.Runtime") == null;

		public static void Initialize(string path)
		{
		}

		public static void Shutdown()
		{
		}

		/// <summary>The interface of an engine object, or null when it lacks it.</summary>
		public static T QueryInterface<T>(object obj) where T : class => AsComObject<T>(obj);

		public static T GetService<T>(string contractId) where T : class => Services.TryGetValue(contractId, out var service) ? AsComObject<T>(service) : null;

		public static T CreateInstance<T>(string contractId) where T : class
		{
			return contractId == "@mozilla.org/text-input-processor;1" ? AsComObject<T>(new StandInTextInputProcessor()) : null;
		}

		/// <summary>
		/// Hands out an engine object as the engine does, as a COM object its user may release, for the interfaces the
		/// engine declares as COM interfaces. Under Mono that is a runtime-callable wrapper around the object's COM
		/// callable wrapper, so calls still reach the object; elsewhere it is the object itself.
		/// </summary>
		private static T AsComObject<T>(object obj) where T : class
		{
			if (!(obj is T) || !typeof(T).IsImport)
				return obj as T;
			var proxyType = Type.GetType("Mono.Interop.ComInteropProxy");
			var constructor = proxyType?.GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr) }, null);
			if (constructor == null)
				return (T)obj;
			var unknown = Marshal.GetComInterfaceForObject(obj, typeof(T));
			try
			{
				return (T)((RealProxy)constructor.Invoke(new object[] { unknown })).GetTransparentProxy();
			}
			finally
			{
				Marshal.Release(unknown);
			}
		}

		/// <summary>A file or folder as the engine names it.</summary>
		public static nsIFile NewNativeLocalFile(string path) => new nsIFile(path);

		/// <summary>Registers component and chrome manifests; the stand-in has no components or chrome to add.</summary>
		public static ComponentRegistry ComponentRegistrar { get; } = new ComponentRegistry();

		public static ComponentRegistry ComponentManager => ComponentRegistrar;

		public class ComponentRegistry
		{
			private readonly List<string> m_manifests = new List<string>();

			public void AutoRegister(nsIFile manifest) => m_manifests.Add(manifest.Path);

			public void AddBootstrappedManifestLocation(nsIFile location) => m_manifests.Add(location.Path);
		}

		private static readonly Dictionary<string, object> Services = new Dictionary<string, object>
		{
			{ "@mozilla.org/xpcom/memory-service;1", new StandInMemory() },
			{ "@mozilla.org/gfx/printsettings-service;1", new StandInPrintSettings() },
		};

		private class StandInMemory : nsIMemory
		{
			public void HeapMinimize(bool immediate) => GC.Collect();
		}

		private class StandInPrintSettings : nsIPrintSettingsService, nsIPrintSettings
		{
			public nsIPrintSettings GetGlobalPrintSettingsAttribute() => this;
			public void SetPrintBGColorsAttribute(bool value) { }
			public void SetPrintBGImagesAttribute(bool value) { }
			public void SetHeaderStrRightAttribute(nsAString value) { }
		}

		/// <summary>Sends key events into a window; the events come from script, which the stand-in does not run.</summary>
		private class StandInTextInputProcessor : nsITextInputProcessor
		{
			private mozIDOMWindow m_window;

			public bool BeginInputTransaction(mozIDOMWindow window, nsITextInputProcessorCallback callback)
			{
				m_window = window;
				return true;
			}

			public bool Keydown(nsIDOMEvent keyEvent, uint keyFlags, int optionalArgc) => keyEvent != null && m_window != null;

			public bool Keyup(nsIDOMEvent keyEvent, uint keyFlags, int optionalArgc) => keyEvent != null && m_window != null;
		}
	}

	/// <summary>The engine's preferences, kept by name.</summary>
	public class GeckoPreferences
	{
		private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

		public static GeckoPreferences User { get; } = new GeckoPreferences();

		public object this[string name]
		{
			get { return m_values.TryGetValue(name, out var value) ? value : null; }
			set { m_values[name] = value; }
		}
	}

	public static class DisposeHelper
	{
		public static void Dispose<T>(ref T obj) where T : class, IDisposable
		{
			obj?.Dispose();
			obj = null;
		}
	}

	/// <summary>Makes the engine's dialog prompts.</summary>
	public static class PromptFactory
	{
		public static Func<object> PromptServiceCreator { get; set; }
	}

	public static class DomObjectExtensions
	{
		/// <summary>The wrapper object for an engine DOM object.</summary>
		public static T Wrap<T, TDom>(this TDom obj, object window, Func<GeckoWindow, TDom, T> wrapper)
		{
			return obj == null ? default(T) : wrapper(window as GeckoWindow, obj);
		}
	}

	/// <summary>A script value.</summary>
	public struct JsVal
	{
		internal JsVal(Jint.Native.JsValue value)
		{
			Value = value ?? Jint.Native.JsValue.Undefined;
		}

		internal Jint.Native.JsValue Value { get; }

		private Jint.Native.JsValue Safe => Value ?? Jint.Native.JsValue.Undefined;


		public bool IsUndefined => Safe.IsUndefined();
		public bool IsNull => Safe.IsNull();
		public bool IsObject => Safe.IsObject();
		public int ToInteger() => Safe.IsNumber() ? (int)Safe.AsNumber() : 0;
		public object ToObject() => Safe.IsObject() ? Safe.ToObject() : null;
		public T ToObject<T>() where T : class => ToObject() as T;
		public override string ToString() => Safe.ToString();
	}

	/// <summary>
	/// A script context on a window: scripts run in the window's script engine, with document and window defined and
	/// the DOM objects' members reachable under their script names.
	/// </summary>
	public class AutoJSContext : IDisposable
	{
		private readonly GeckoWindow m_window;

		public AutoJSContext(GeckoWindow window, bool system = false)
		{
			m_window = window;
		}

		public IntPtr ContextPointer => IntPtr.Zero;

		/// <summary>Runs the script; the result is its value as text, or the error when it fails.</summary>
		public bool EvaluateScript(string script, object thisObject, out string result)
		{
			try
			{
				result = Evaluate(script, thisObject).ToString();
				return true;
			}
			catch (Exception e) when (e is Jint.Runtime.JavaScriptException || e is Jint.Parser.ParserException || e is InvalidOperationException)
			{
				result = e.Message;
				return false;
			}
		}

		public JsVal EvaluateScript(string script) => new JsVal(Evaluate(script, null));

		public JsVal EvaluateScript(string script, object window, nsISupports thisObject) => new JsVal(Evaluate(script, thisObject));

		/// <summary>Top-level declarations stay in the window's engine; a script run on another object sees it as this.</summary>
		private Jint.Native.JsValue Evaluate(string script, object thisObject)
		{
			var engine = m_window?.ScriptEngine ?? throw new InvalidOperationException("The window has no document.");
			if (thisObject == null || thisObject == m_window)
				return engine.Execute(script).GetCompletionValue();
			engine.SetValue("__standInThis", thisObject);
			engine.SetValue("__standInScript", script);
			return engine.Execute("(function () { return eval(__standInScript); }).call(__standInThis)").GetCompletionValue();
		}

		public void Dispose()
		{
		}
	}

	public static class SpiderMonkey
	{
		public static void JS_SuspendGC()
		{
		}

		public static void JS_ResumeGC()
		{
		}

		/// <summary>A handle to the script object of the value.</summary>
		public static IntPtr JS_ValueToObject(IntPtr context, JsVal value)
		{
			return GCHandle.ToIntPtr(GCHandle.Alloc(value.Value, GCHandleType.Weak));
		}

		public static JsVal JS_GetProperty(IntPtr context, IntPtr obj, string name)
		{
			var target = GCHandle.FromIntPtr(obj).Target as Jint.Native.JsValue;
			return new JsVal(target != null && target.IsObject() ? target.AsObject().Get(name) : null);
		}
	}
}


namespace Gecko.Interop
{
	public interface nsIDOMEventListener : nsISupports
	{
		void HandleEvent(nsIDOMEvent @event);
	}

	public interface nsIEditor : nsISupports
	{
		void AddEditorObserver(nsIEditorObserver observer);
		void RemoveEditorObserver(nsIEditorObserver observer);
		void CanUndo(ref bool isEnabled, ref bool canUndo);
		void Undo(uint count);
	}

	public interface nsIEditorObserver : nsISupports
	{
		void EditAction();
	}

	public interface nsIDOMEvent : nsISupports { }
	public interface nsIDOMUIEvent : nsIDOMEvent { }
}
