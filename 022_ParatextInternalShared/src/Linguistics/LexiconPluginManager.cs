using System;
using System.Collections.Generic;
using Paratext.LexicalContracts;

namespace Paratext.Data.Linguistics;

#pragma warning disable IDE1006

public class LexiconPluginInfo
{
	/// <summary>
	/// Constructor for internal code to use
	/// </summary>
	/// <param name="id">Lexicon ID</param>
	/// <param name="displayName">Display name</param>
	public LexiconPluginInfo(string id, string displayName)
	{
		this.id = id;
		this.displayName = displayName;
	}

	private readonly string id;

	/// <summary>
	/// Lexicon ID
	/// </summary>
	public string ID => id;

	private readonly string displayName;

	/// <summary>
	/// Display name of this lexicon (for use in UI)
	/// </summary>
	public string DisplayName => displayName;

	/// <summary>
	/// Compare lexicon plugin by string ID
	/// </summary>
	/// <param name="obj"></param>
	/// <returns></returns>
	public override bool Equals(object? obj)
	{
		// Equality and hashing use only id, so the HashSet holds one entry per plugin ID whatever
		// the display name.
		return obj is LexiconPluginInfo && id == ((LexiconPluginInfo)obj).id;
	}

	/// <summary>
	/// Generate hash code from string ID (for hash tables)
	/// </summary>
	/// <returns></returns>
	public override int GetHashCode()
	{
		return id.GetHashCode();
	}
}

#pragma warning restore IDE1006

/// <summary>Manages lexicon plugins</summary>
public class LexiconPluginManager
{
	/// <summary>
	/// Subclasses fill these collections, typically from InitializeWrapper, which every public
	/// accessor calls first.
	/// </summary>
	protected readonly Dictionary<string, LexiconPlugin> lexiconPlugins = new Dictionary<string, LexiconPlugin>();
	protected readonly HashSet<LexiconPluginInfo> lexiconPluginInfos = new HashSet<LexiconPluginInfo>();
	protected readonly Dictionary<string, LexiconPluginV2> lexiconPluginsV2 = new Dictionary<string, LexiconPluginV2>();
	protected readonly HashSet<LexiconPluginInfo> lexiconPluginInfosV2 = new HashSet<LexiconPluginInfo>();

	/// <summary>
	/// Optional wrapper called to initialize the plugin manager.
	/// </summary>
	protected virtual void InitializeWrapper()
	{
	}

	/// <summary>
	/// Return information about each lexicon plugin
	/// </summary>
	public IEnumerable<LexiconPluginInfo> LexiconPluginInfos
	{
		get
		{
			// Called on each access, so an override must tolerate repeated calls.
			InitializeWrapper();
			return lexiconPluginInfos;
		}
	}

	/// <summary>Returns the plugin if found. Otherwise, false</summary>
	public bool TryGetLexiconPlugin(string id, out LexiconPlugin? lexiconPlugin)
	{
		InitializeWrapper();
		return lexiconPlugins.TryGetValue(id, out lexiconPlugin);
	}

	/// <summary>Returns an existing lexicon plugin for the given plugin ID, or throws an exception
	/// if not found</summary>
	public LexiconPlugin GetLexiconPlugin(string id)
	{
		InitializeWrapper();
		// TryGetLexiconPlugin runs InitializeWrapper again; a true result means the plugin is
		// present.
		if (TryGetLexiconPlugin(id, out var plugin))
			return plugin!;
		throw new ArgumentException("The specified lexicon plugin cannot be found.", nameof(id));
	}

	/// <summary>Returns an existing V2 lexicon plugin for the given plugin ID, or throws an exception
	/// if not found</summary>
	public LexiconPluginV2 GetLexiconPluginV2(string id)
	{
		InitializeWrapper();
		if (lexiconPluginsV2.TryGetValue(id, out var plugin))
			return plugin;
		throw new ArgumentException("The specified lexicon plugin cannot be found.", nameof(id));
	}

	/// <summary>
	/// Gets the default
	/// </summary>
	public static LexiconPluginManager Default = new LexiconPluginManager();
}
