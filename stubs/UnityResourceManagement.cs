// Stand-in for Unity's Addressables and its resource manager (UnityEngine.AddressableAssets,
// UnityEngine.ResourceManagement.AsyncOperations), which cannot be had here: only the members that
// the library calls.
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    /// <summary>
    /// Stands in for an untyped load handle; a default handle gives a null Result.
    /// </summary>
    public readonly struct AsyncOperationHandle
    {
        internal AsyncOperationHandle(object result) => Result = result;

        public object Result { get; }
    }

    /// <summary>
    /// Stands in for a typed load handle.
    /// </summary>
    public readonly struct AsyncOperationHandle<T>
    {
        private AsyncOperationHandle(T result, AsyncOperationStatus status)
        {
            Result = result;
            Status = status;
        }

        public T Result { get; }
        public AsyncOperationStatus Status { get; }
        public Task<T> Task => System.Threading.Tasks.Task.FromResult(Result);

        /// <summary>
        /// A load of content that is already there: Succeeded with it, or Failed with a null Result.
        /// </summary>
        internal static AsyncOperationHandle<T> Complete(T result)
            => new(result, result == null ? AsyncOperationStatus.Failed : AsyncOperationStatus.Succeeded);

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<T> handle) => new(handle.Result);
    }
}

namespace UnityEngine.AddressableAssets
{
    /// <summary>
    /// Stands in for Addressables; the stand-in loads nothing that would need unloading.
    /// </summary>
    public static class Addressables
    {
        public static void Release(AsyncOperationHandle handle)
        {
        }
    }
}
