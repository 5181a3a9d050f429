using System;
using System.Threading;
using System.Threading.Tasks;

namespace Mosaic.Localization.Runtime.Extensions
{
	public static class TaskExtensions
	{
		// This is an extension method for System.Threading.Tasks.Task that allows a 'soft'
		//cancellation by racing the original task against another task that completes when the
		//cancellation token is cancelled. 
		public static async Task WithCancellation(this Task task, CancellationToken ct)
		{
			// A token that can never be cancelled needs no registration, so the task is awaited
			// directly.
			if (!ct.CanBeCanceled)
			{
				await task;
				return;
			}

			var tcs = new TaskCompletionSource<bool>();
			await using (ct.Register(() => tcs.TrySetResult(true)))
			{
				Task completedTask = await Task.WhenAny(task, tcs.Task);
				if (completedTask != task)
					throw new OperationCanceledException(ct);
			}

			// Awaiting again surfaces the task's own exception or cancellation.
			await task;
		}
	}
}
