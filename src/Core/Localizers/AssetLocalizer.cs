/*
 * Resolves localized Unity assets from asset tables by trying the caller's locale policy prefix
 * first and then the configured fallback locale's prefix. LoadAsync and LocalizeAsync fetch the
 * table through a per-table, per-locale cache and the asset through the handle registry, which
 * keys each handle by prefixed entry, locale and policy. The synchronous Localize only reads what
 * those loads left in the registry. Release calls use the same keys, so they must pass the locale
 * and policy the load used, and parameterless overloads read both from the service at call time.
 */
namespace Mosaic.Localization.Runtime.Core.Localizers
{
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using Mosaic.Localization.Runtime.Abstractions;
using Mosaic.Localization.Runtime.Extensions;
using Mosaic.Localization.Runtime.Service.Abstractions;
using ScriptableObjects;

/// <summary>
/// Localized asset resolver with LocalePolicy-aware prefix fallback.
/// </summary>
public partial class AssetLocalizer : Abstractions.IAssetLocalizer
{
	/// <summary>
	/// _config supplies FallbackLocale, whose LocalePolicy gives the second prefix that lookups,
	/// loads and releases try.
	/// </summary>
	readonly LocalizationConfiguration _config;
	readonly ILocalizationService _service;

	// Cache the loaded `AssetTable`s per locale. Failed lookups are not cached.
	readonly Dictionary<(string table, Locale locale), AssetTable> _tableCache = new();
	/// <summary>
	/// Guards _tableCache only around reads and writes; it is not held across the await because C#
	/// forbids awaiting inside a lock statement.
	/// </summary>
	readonly object _tableLock = new object();

	readonly LocalizationAssetHandleRegistry _assetRegistry = new();

	public AssetLocalizer(LocalizationConfiguration config, ILocalizationService service)
	{
		_config = config;
		_service = service;
	}

	/// <summary>
	/// Synchronous lookup for the service's current language and policy; it returns null unless a
	/// matching load has already finished.
	/// </summary>
	public T? Localize<T>(LocalizationEntry entry) where T : Object
		=> Localize<T>(entry, _service.Language, _service.LocalePolicy);

	public T? Localize<T>(LocalizationEntry entry, Locale language, LocalePolicy policy) where T : Object
	{
		// Returns only what LoadAsync has loaded, keyed as it keys it: the policy's prefix first,
		// then the fallback locale's prefix with the fallback policy. Nothing is loaded here.
		if (policy != default && !string.IsNullOrEmpty(policy.TablePrefix)
			&& _assetRegistry.TryGet(entry.WithPrefix(policy.TablePrefix), language, policy, out var asset)
			&& asset is T found)
			return found;

		// The fallback key pairs the fallback policy with the requested language, matching how
		// LoadAsync stored it.
		var fallbackPolicy = _config.FallbackLocale.LocalePolicy;
		if (!string.IsNullOrEmpty(fallbackPolicy.TablePrefix)
			&& _assetRegistry.TryGet(entry.WithPrefix(fallbackPolicy.TablePrefix), language, fallbackPolicy, out asset))
			return asset as T;

		return null;
	}

	public Task<T?> LocalizeAsync<T>(LocalizationEntry entry, CancellationToken ct = default) where T : Object
		=> LocalizeAsync<T>(entry, _service.Language, _service.LocalePolicy, ct);

	public async Task<T?> LocalizeAsync<T>(LocalizationEntry entry, Locale language, LocalePolicy policy, CancellationToken ct = default) where T : Object
	{
		// A default policy or an empty prefix skips the primary attempt and goes straight to the
		// fallback prefix.
		if (policy != default && !string.IsNullOrEmpty(policy.TablePrefix))
		{
			T? asset = await ResolveAsync<T>(entry, policy.TablePrefix, language, policy, ct);
			if (asset != null)
				return asset;
		}

		var fallbackPolicy = _config.FallbackLocale.LocalePolicy;
		if (!string.IsNullOrEmpty(fallbackPolicy.TablePrefix))
			return await ResolveAsync<T>(entry, fallbackPolicy.TablePrefix, language, fallbackPolicy, ct);

		return null;
	}
	
	public Task LoadAsync(LocalizationEntry entry, CancellationToken ct = default)
		=> LoadAsync(entry, _service.Language, _service.LocalePolicy, ct);

	public async Task LoadAsync(LocalizationEntry entry, Locale language, LocalePolicy policy, CancellationToken ct = default)
	{
		// Unlike LocalizeAsync, this loads both the primary and the fallback prefix, one after the
		// other, so a later synchronous Localize can find either.
		if (policy != default && !string.IsNullOrEmpty(policy.TablePrefix))
			await LoadInternalAsync(entry, policy.TablePrefix, language, policy, ct);

		var fallbackPolicy = _config.FallbackLocale.LocalePolicy;
		if (!string.IsNullOrEmpty(fallbackPolicy.TablePrefix))
			await LoadInternalAsync(entry, fallbackPolicy.TablePrefix, language, fallbackPolicy, ct);
	}

	async Task<T?> ResolveAsync<T>(LocalizationEntry entry, string tablePrefix, Locale language, LocalePolicy policy, CancellationToken ct) where T : Object
	{
		// Loading through the registry tracks the handle, so a later Release pairs with it. A
		// missing table or key leaves a null asset.
		await LoadInternalAsync(entry, tablePrefix, language, policy, ct);
		return _assetRegistry.TryGet(entry.WithPrefix(tablePrefix), language, policy, out var asset) ? asset as T : null;
	}

	async Task LoadInternalAsync(LocalizationEntry entry, string tablePrefix, Locale locale, LocalePolicy policy, CancellationToken ct)
	{
		// The prefixed entry is both the registry key and the source of ResolvedTable and Key for
		// the table and asset calls.
		var resolvedEntry = entry.WithPrefix(tablePrefix);
		// The registry keys the handle by resolved entry, locale and policy; the factory runs only
		// when no handle exists for that key. A missing table or a failed load throws, so the
		// registry keeps no handle and a later call loads again.
		await _assetRegistry.GetOrCreate(resolvedEntry, locale, policy, async () =>
		{
			AssetTable? table = await GetTableAsync(resolvedEntry.ResolvedTable, locale, ct);
			if (table == null)
				throw new KeyNotFoundException($"Asset table not found: {resolvedEntry.ResolvedTable}");

			var handle = table.GetAssetAsync<Object>(resolvedEntry.Key);
			// WithCancellation throws OperationCanceledException if ct fires before the handle
			// completes, leaving the factory before the status check.
			await handle.Task.WithCancellation(ct);
			if (handle.Status != UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
			{
				// If cancellation arrives while a failing load finishes, the warning is suppressed
				// but the handle is still released and the exception still thrown.
				if (!ct.IsCancellationRequested)
					Debug.LogWarning($"[Localization] Asset load failed: {resolvedEntry.Key} ({resolvedEntry.Prefix} + {resolvedEntry.Table})");
				// The handle is released here because throwing means the registry never receives
				// it.
				Addressables.Release(handle);
				throw new KeyNotFoundException($"Asset load failed: {resolvedEntry.Key}");
			}
			return handle;
		});
	}

	public Task LoadAsync(IEnumerable<LocalizationEntry> entries, CancellationToken ct = default)
		=> LoadAsync(entries, _service.Language, _service.LocalePolicy, ct);

	public async Task LoadAsync(IEnumerable<LocalizationEntry> entries, Locale language, LocalePolicy policy,
		CancellationToken ct = default)
	{
		// Distinct collapses entries that are equal under LocalizationEntry's equality, then the
		// rest load concurrently; awaiting WhenAll rethrows the first failure only after all loads
		// end.
		await Task.WhenAll(entries
			.Distinct()
			.Select(e => LoadAsync(e, language, policy, ct)));
	}

	public void Release(LocalizationEntry entry)
		=> Release(entry, _service.Language, _service.LocalePolicy);

	public void Release(LocalizationEntry entry, Locale locale, LocalePolicy policy)
	{
		// Releases both prefixed keys that LoadAsync loads, so one Release undoes one LoadAsync
		// for the same locale and policy.
		if (policy != default && !string.IsNullOrEmpty(policy.TablePrefix))
			_assetRegistry.Release(entry.WithPrefix(policy.TablePrefix), locale, policy);

		var fallbackPolicy = _config.FallbackLocale.LocalePolicy;
		if (!string.IsNullOrEmpty(fallbackPolicy.TablePrefix))
			_assetRegistry.Release(entry.WithPrefix(fallbackPolicy.TablePrefix), locale, fallbackPolicy);
	}

	public void Release(IEnumerable<LocalizationEntry> entries)
		=> Release(entries, _service.Language, _service.LocalePolicy);

	public void Release(IEnumerable<LocalizationEntry> entries, Locale locale, LocalePolicy policy)
	{
		foreach (var entry in entries)
			Release(entry, locale, policy);
	}

	public void ReleaseAllForLocale()
		=> ReleaseAllForLocale(_service.Language, _service.LocalePolicy);

	/// <summary>
	/// Drops handles for this locale and policy only; AssetTables already in _tableCache stay
	/// cached.
	/// </summary>
	public void ReleaseAllForLocale(Locale locale, LocalePolicy policy)
		=> _assetRegistry.ReleaseAllForLocale(locale, policy);

	public void ReleaseAll()
		=> _assetRegistry.ReleaseAll();

	async Task<AssetTable?> GetTableAsync(string tableName, Locale locale, CancellationToken ct)
	{
		lock (_tableLock)
		{
			// A hit returns without awaiting; two concurrent misses for the same key both fetch
			// the table, and the later write wins.
			if (_tableCache.TryGetValue((tableName, locale), out var cached))
				return cached;
		}

		var handle = LocalizationSettings.AssetDatabase.GetTableAsync(tableName, locale);
		await handle.Task.WithCancellation(ct);
		// A failed table load returns null and is not cached, and LoadInternalAsync turns that
		// null into a KeyNotFoundException.
		if (handle.Status != UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
			return null;

		lock (_tableLock)
			_tableCache[(tableName, locale)] = handle.Result;

		return handle.Result;
	}
}
}
