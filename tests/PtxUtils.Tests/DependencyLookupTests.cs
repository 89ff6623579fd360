/*
 * Checks that DependencyLookup.Set with a one-parameter factory makes Exists true, and that each
 * Get passes its argument to the factory, so "a" and "b" give services named a and b.
 */
using NUnit.Framework;
using PtxUtils;

namespace PtxUtils.Tests
{
	public interface INamedService
	{
		string Name { get; }
	}

	[TestFixture]
	public class DependencyLookupTests
	{
		private class NamedService : INamedService
		{
			public string Name { get; set; }
		}

		[Test]
		public void FactoryWithParameterMakesAnImplementationPerParameter()
		{
			DependencyLookup.Set<INamedService>(param => new NamedService { Name = (string)param });
			Assert.That(DependencyLookup.Exists<INamedService>());
			Assert.That(DependencyLookup.Get<INamedService>("a").Name, Is.EqualTo("a"));
			Assert.That(DependencyLookup.Get<INamedService>("b").Name, Is.EqualTo("b"));
		}
	}
}
