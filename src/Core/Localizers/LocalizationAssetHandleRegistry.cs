/*
 * Caches Addressables asset handles for localized entries, keyed by entry, language and policy, so
 * that concurrent requests for the same key share one load. GetOrCreate returns a stored handle or
 * a pending task, or else starts the caller's loader. CreateLoadTask moves each finished load from
 * the in-flight map to the loaded map. TryGet sees only finished loads, and the Release methods
 * release handles through Addressables and forget them. All map access goes through one lock.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mosaic.Localization.Runtime.Abstractions;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Mosaic.Localization.Runtime.Core.Localizers
{
    public sealed class LocalizationAssetHandleRegistry
    {
        /// <summary>
        /// Holds loads still running; a key leaves this map when its load finishes or fails. Keys
        /// compare the entry by Table and Key and the policy by Name, so a different prefix or
        /// policy content does not make a separate key.
        /// </summary>
        private readonly Dictionary<(LocalizationEntry entry, Locale language, LocalePolicy policy), Task<AsyncOperationHandle>> _inFlight = new();
        private readonly Dictionary<(LocalizationEntry entry, Locale language, LocalePolicy policy), AsyncOperationHandle> _loaded = new();
        private readonly object _lock = new();

        /// <summary>
        /// A key whose load is still in flight reports false. On success, asset is the handle's
        /// Result as a plain object.
        /// </summary>
        public bool TryGet(LocalizationEntry entry, Locale locale, LocalePolicy policy, out object asset)
        {
            lock (_lock)
            {
                if (_loaded.TryGetValue((entry, locale, policy), out var handle))
                {
                    asset = handle.Result;
                    return true;
                }
            }

            asset = null;
            return false;
        }

        public Task<AsyncOperationHandle> GetOrCreate(LocalizationEntry entry, Locale locale, LocalePolicy policy, Func<Task<AsyncOperationHandle>> loader)
        {
            lock (_lock)
            {
                var key = (entry, locale, policy);

                if (_loaded.TryGetValue(key, out var loaded))
                    return Task.FromResult(loaded);

                if (_inFlight.TryGetValue(key, out var pending))
                    return pending;

                // The async method runs synchronously up to its first await, so the loader starts
                // while the lock is still held; a load that completes at once has already stored its
                // handle, so only a pending one is recorded as in flight.
                var task = CreateLoadTask(entry, locale, policy, loader);

                if (!task.IsCompleted)
                    _inFlight[key] = task;
                return task;
            }
        }

        /// <summary>
        /// A loader that throws does not surface its exception. The key is dropped from the
        /// in-flight map and a default handle is returned. Because nothing is stored in _loaded,
        /// the next GetOrCreate for that key runs the loader again.
        /// </summary>
        private async Task<AsyncOperationHandle> CreateLoadTask(LocalizationEntry entry, Locale locale, LocalePolicy policy, Func<Task<AsyncOperationHandle>> loader)
        {
            var key = (entry, locale, policy);

            try
            {
                var handle = await loader();

                lock (_lock)
                {
                    // Both map updates happen under one lock, so a concurrent GetOrCreate finds
                    // the key in exactly one of the two maps.
                    _loaded[key] = handle;
                    _inFlight.Remove(key);
                }

                return handle;
            }
            catch
            {
                lock (_lock)
                {
                    _inFlight.Remove(key);
                }

                return default;
            }
        }

        /// <summary>
        /// Keys that are not loaded yet, including ones still in flight, are ignored.
        /// </summary>
        public void Release(LocalizationEntry entry, Locale locale, LocalePolicy policy)
        {
            lock (_lock)
            {
                var key = (entry, locale, policy);

                if (!_loaded.TryGetValue(key, out var handle))
                    return;

                Addressables.Release(handle);
                _loaded.Remove(key);
            }
        }


        public void ReleaseAllForLocale(Locale locale, LocalePolicy policy)
        {
            lock (_lock)
            {
                // Keys are collected first because removing from _loaded while enumerating its
                // Keys would throw.
                var toRemove = new List<(LocalizationEntry entry, Locale language, LocalePolicy policy)>();

                foreach (var key in _loaded.Keys)
                {
                    // Policies match by Name alone, through LocalePolicy.Equals.
                    if (key.language == locale && key.policy.Equals(policy))
                        toRemove.Add(key);
                }

                foreach (var key in toRemove)
                {
                    Addressables.Release(_loaded[key]);
                    _loaded.Remove(key);
                }
            }
        }

        public void ReleaseAll()
        {
            lock (_lock)
            {
                // release async operation handles
                foreach (var handle in _loaded.Values)
                {
                    Addressables.Release(handle);
                }

                _loaded.Clear();
                _inFlight.Clear();
            }
        }
    }
}
