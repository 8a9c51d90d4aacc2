/*
 * Runs async delegates one at a time. A semaphore with a single slot is awaited before each
 * delegate and released in finally, so a delegate that throws still lets the next waiting caller
 * proceed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Services.Services.Ble.Tools
{
	internal class MonoProcessingTaskQueue
	{
		private readonly SemaphoreSlim _semaphore;

		public MonoProcessingTaskQueue()
		{
			_semaphore = new SemaphoreSlim(1);
		}

		public async Task<T> Enqueue<T>(Func<Task<T>> taskGenerator)
		{
			var _ = Guid.NewGuid();
			await _semaphore.WaitAsync();
			try
			{
				return await taskGenerator();
			}
			finally
			{
				_semaphore.Release();
			}
		}

		public async Task Enqueue(Func<Task> taskGenerator)
		{
			await _semaphore.WaitAsync();
			try
			{
				await taskGenerator();
			}
			finally
			{
				_semaphore.Release();
			}
		}
	}
}
