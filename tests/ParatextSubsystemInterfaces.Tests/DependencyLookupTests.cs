using System;
using NUnit.Framework;
using Paratext.SubsystemInterfaces;

namespace ParatextSubsystemInterfaces.Tests
{
	public interface IRegisteredOnce { }
	public interface IMadeOnEachGet { }
	class Implementation : IRegisteredOnce, IMadeOnEachGet { }

	[TestFixture]
	public class DependencyLookupTests
	{
		[Test]
		public void RegisteredImplementationIsReturnedAndCannotBeReplaced()
		{
			var implementation = new Implementation();
			DependencyLookup.Set<IRegisteredOnce>(implementation);
			Assert.That(DependencyLookup.Get<IRegisteredOnce>(), Is.SameAs(implementation));
			Assert.Throws<ArgumentException>(() => DependencyLookup.Set<IRegisteredOnce>(new Implementation()));
		}

		[Test]
		public void FactoryRunsOnEachGetAndUnknownTypeGivesDefault()
		{
			DependencyLookup.Set<IMadeOnEachGet>(() => new Implementation());
			Assert.That(DependencyLookup.Get<IMadeOnEachGet>(), Is.Not.SameAs(DependencyLookup.Get<IMadeOnEachGet>()));
			Assert.That(DependencyLookup.Get<IDisposable>(), Is.Null);
		}
	}
}
