// Stand-in for System.AddIn.Hosting and System.AddIn (the framework's System.AddIn.dll, which Mono does not have): the
// attribute that marks an add-in, and the store that finds the add-ins of a pipeline folder (the segments found by their
// attributes in the folder's Contracts, AddInViews, AddInSideAdapters, HostSideAdapters and AddIns/<add-in> folders)
// and the token that activates one through its chain of adapters.
using System.AddIn.Contract;
using System.AddIn.Hosting;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;

namespace System.AddIn
{
	/// <summary>Marks an add-in (in its folder under AddIns) with its name and what the host shows of it</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddInAttribute : Attribute
	{
		public AddInAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
		public string Version { get; set; }
		public string Publisher { get; set; }
		public string Description { get; set; }
	}
}

namespace System.AddIn.Hosting
{
	/// <summary>The segments of a pipeline</summary>
	public enum AddInSegmentType
	{
		HostViewOfAddIn,
		HostSideAdapter,
		Contract,
		AddInSideAdapter,
		AddInView,
		AddIn,
	}

	/// <summary>Finds the add-ins of a pipeline folder that a host view can be activated through</summary>
	public static class AddInStore
	{
		/// <summary>Reads the segments of the pipeline folder again; gives back a warning for each assembly whose types
		/// can't be loaded (it is skipped) and each add-in no chain of adapters reaches</summary>
		public static string[] Update(string pipelineRootFolderPath)
		{
			var pipeline = new Segments(pipelineRootFolderPath);
			return pipeline.Warnings.Concat(pipeline.AddIns.Where(addIn => !pipeline.Chains(addIn).Any())
				.Select(addIn => "No pipeline leads to the add-in " + addIn.FullName + " in " + addIn.Assembly.Location)).ToArray();
		}

		/// <summary>The add-ins of the folder that the host view can be activated through, one token each</summary>
		public static Collection<AddInToken> FindAddIns(Type hostViewOfAddIn, string pipelineRootFolderPath)
		{
			var pipeline = new Segments(pipelineRootFolderPath);
			// where several chains lead to the add-in, the one through the most derived view and contract is taken
			return new Collection<AddInToken>(pipeline.AddIns
				.Select(addIn => pipeline.Chains(addIn).Where(chain => hostViewOfAddIn.IsAssignableFrom(chain.HostAdapter))
					.OrderByDescending(chain => chain.View.GetInterfaces().Length).ThenByDescending(chain => chain.Contract.GetInterfaces().Length)
					.FirstOrDefault())
				.Where(chain => chain != null).ToList());
		}

		/// <summary>The segments found in the folders of a pipeline</summary>
		private sealed class Segments
		{
			public readonly List<Type> Contracts, Views, AddInAdapters, HostAdapters, AddIns;
			public readonly List<string> Warnings = new List<string>();

			public Segments(string root)
			{
				Contracts = Find(Path.Combine(root, "Contracts"), typeof(AddInContractAttribute));
				Views = Find(Path.Combine(root, "AddInViews"), typeof(AddInBaseAttribute));
				AddInAdapters = Find(Path.Combine(root, "AddInSideAdapters"), typeof(AddInAdapterAttribute));
				HostAdapters = Find(Path.Combine(root, "HostSideAdapters"), typeof(HostAdapterAttribute));
				string addInsFolder = Path.Combine(root, "AddIns");
				AddIns = Directory.Exists(addInsFolder) ?
					Directory.GetDirectories(addInsFolder).SelectMany(folder => Find(folder, typeof(AddInAttribute), true)).ToList() : new List<Type>();
			}

			/// <summary>The chains from the add-in to a host adapter: the add-in's view, the adapter that takes that view
			/// and implements a contract, and a host adapter that takes that contract</summary>
			public IEnumerable<AddInToken> Chains(Type addIn)
			{
				return from view in Views where view.IsAssignableFrom(addIn)
					from addInAdapter in AddInAdapters where TakesOne(addInAdapter, view)
					from contract in Contracts where contract.IsAssignableFrom(addInAdapter)
					from hostAdapter in HostAdapters where TakesOne(hostAdapter, contract)
					select new AddInToken(addIn, view, addInAdapter, contract, hostAdapter);
			}

			private static bool TakesOne(Type adapter, Type parameter) =>
				adapter.GetConstructors().Any(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType == parameter);

			/// <summary>The public types marked with the attribute in the assemblies of the folder</summary>
			private List<Type> Find(string folder, Type attribute, bool addIns = false)
			{
				if (!Directory.Exists(folder))
					return new List<Type>();
				return Directory.GetFiles(folder, "*.dll").Select(path => Load(path, addIns)).Where(assembly => assembly != null)
					.SelectMany(ExportedTypes).Where(type => type.IsDefined(attribute, false)).ToList();
			}

			/// <summary>The public types of the assembly; none, with a warning, when some of them can't be loaded (e.g. one
			/// derives from a type of an assembly that is not there)</summary>
			private IEnumerable<Type> ExportedTypes(Assembly assembly)
			{
				try
				{
					return assembly.GetExportedTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					Warnings.Add("The types of " + assembly.Location + " can't be loaded: " + e.LoaderExceptions.FirstOrDefault(l => l != null)?.Message);
					return new Type[0];
				}
			}
		}

		/// <summary>Loads a segment's assembly. An assembly the program itself loads from its own folder is taken as
		/// loaded there, so a segment the host also refers to (a contract) is one type on both sides; an add-in is loaded
		/// from its own folder.</summary>
		internal static Assembly Load(string path, bool addIn)
		{
			AssemblyName name;
			try
			{
				name = AssemblyName.GetAssemblyName(path);
			}
			catch (BadImageFormatException)
			{
				return null;	// not an assembly
			}
			try
			{
				return addIn ? Assembly.LoadFrom(path) : Assembly.Load(name);
			}
			catch (FileNotFoundException)
			{
				return Assembly.LoadFrom(path);
			}
		}
	}

	/// <summary>An add-in found in a pipeline, with the chain of adapters it is activated through</summary>
	public sealed class AddInToken
	{
		private readonly Type addIn, view, addInAdapter, contract;
		private readonly AddInAttribute attribute;

		internal AddInToken(Type addIn, Type view, Type addInAdapter, Type contract, Type hostAdapter)
		{
			this.addIn = addIn;
			this.view = view;
			this.addInAdapter = addInAdapter;
			this.contract = contract;
			HostAdapter = hostAdapter;
			attribute = (AddInAttribute)addIn.GetCustomAttributes(typeof(AddInAttribute), false)[0];
			QualificationData = new Dictionary<AddInSegmentType, IDictionary<string, string>>
			{
				{ AddInSegmentType.HostSideAdapter, Qualification(hostAdapter) },
				{ AddInSegmentType.Contract, Qualification(contract) },
				{ AddInSegmentType.AddInSideAdapter, Qualification(addInAdapter) },
				{ AddInSegmentType.AddInView, Qualification(view) },
				{ AddInSegmentType.AddIn, Qualification(addIn) },
			};
		}

		internal Type HostAdapter { get; }
		internal Type View => view;
		internal Type Contract => contract;

		public string Name => attribute.Name;
		public string Version => attribute.Version;
		public string Publisher => attribute.Publisher;
		public string Description => attribute.Description;
		public string AddInFullName => addIn.FullName;
		public AssemblyName AssemblyName => addIn.Assembly.GetName();

		/// <summary>The names and values each segment of the chain tells the host (QualificationDataAttribute)</summary>
		public IDictionary<AddInSegmentType, IDictionary<string, string>> QualificationData { get; }

		/// <summary>Creates the add-in and its adapter to the contract in the add-in process (started when it is not yet)
		/// and gives back the host's view of it: the host adapter over that contract</summary>
		public T Activate<T>(AddInProcess process, AddInSecurityLevel level)
		{
			process.Start();
			IContract contractObject = process.Server.Activate(addIn.Assembly.Location, addIn.FullName,
				addInAdapter.Assembly.Location, addInAdapter.FullName);
			var hostView = (T)HostAdapter.GetConstructor(new[] { contract }).Invoke(new object[] { contractObject });
			AddInController.Add(hostView, contractObject);
			return hostView;
		}

		public override string ToString() => Name;

		private static IDictionary<string, string> Qualification(Type segment) =>
			segment.GetCustomAttributes(typeof(QualificationDataAttribute), false).Cast<QualificationDataAttribute>()
				.ToDictionary(data => data.Name, data => data.Value);
	}
}
