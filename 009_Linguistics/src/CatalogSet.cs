/*
 * Holds one catalog per item type for a corpus and finds it by that exact Type. Adding a second
 * catalog for the same type throws, and asking for an unknown type returns null.
 */
using System;
using System.Collections.Generic;

namespace Linguistics
{
	public sealed class CatalogSet
	{
		public readonly Corpus Corpus;

		private readonly Dictionary<Type, Catalog> itemTypeToCatalog;

		public CatalogSet(Corpus corpus)
		{
			Corpus = corpus;
			itemTypeToCatalog = new Dictionary<Type, Catalog>();
		}

		public void AddCatalog(Catalog catalog)
		{
			itemTypeToCatalog.Add(catalog.ItemType, catalog);
		}

		/// ------------------------------------------------------------------------------------
		public Catalog this[Type itemType]
		{
			get
			{
				Catalog catalog;
				itemTypeToCatalog.TryGetValue(itemType, out catalog);
				return catalog;
			}
		}

		public IEnumerable<Catalog> Catalogs{
			get{
				return itemTypeToCatalog.Values;
			}
		}
	}
}
