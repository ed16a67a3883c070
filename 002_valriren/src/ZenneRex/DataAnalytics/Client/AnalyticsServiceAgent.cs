/*
 * Runs a background thread that drains AnalyticsDataCache by sending its packages one at a time
 * through an IAnalyticsService, pacing sends and backing off after failures. Start creates the
 * wake signal and the thread. Stop sets the signal and waits up to LingerTime milliseconds for the
 * thread. When the thread ends, normally or through an exception, it saves the cache to its file,
 * clears it and closes the signal. The cache is taken from the global AnalyticsContext at
 * construction.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using ZenneRex.DataAnalytics.EventModel;
using UnityEngine;

namespace ZenneRex.DataAnalytics.Client
{
	public sealed class AnalyticsServiceAgent
	{
		public AnalyticsServiceAgent(IAnalyticsService service, AnalyticsServiceAgentConfig agentConfig)
		{
			_config = agentConfig;
			_service = service;
			_dataCache = AnalyticsContext.Instance.DataCache;
			_waitSignal = null;
			_thread = null;
		}

		public void Start()
		{
			_waitSignal = new AutoResetEvent(false);
			_thread = new Thread(_threadFunc);
			_thread.IsBackground = true;
			_thread.Start();
		}

		/// <summary>
		/// The signal is checked only in WaitOne, so a send that is already running finishes first.
		/// Join returns after LingerTime even if the thread is still busy, and the thread is a
		/// background thread.
		/// </summary>
		public void Stop()
		{
			if(_waitSignal != null)
			{
				_waitSignal.Set();
			}
			if(_thread != null)
			{
				_thread.Join(_config.LingerTime);
			}
		}

		private void _threadFunc()
		{
			try
			{
				int interval = 0;
				int retryCount = 0;
				bool isWaitSignaled = false;
				List<byte[]> packages = null;
				ResultType sendResult = ResultType.Unknown;
				// Packages are sized to the service's maximum before cached data from an earlier
				// run is loaded.
				_dataCache.InitPackage(_service.MaxDataSize);
				_dataCache.LoadFromCacheFile();
				// The interval is clamped to the range [Min, Max] on every pass. With Min=1000 and
				// Max=60000: an OK with 4 packages gives 15000, a second Retry gives 2000, a third
				// network error gives 1000<<3=8000, and the shift cap of 16 gives 65536000, which
				// is clamped to 60000.
				while(!isWaitSignaled)
				{
					if(interval > _config.MaxSendInterval)
					{
						interval = _config.MaxSendInterval;
					}
					if(interval < _config.MinSendInterval)
					{
						interval = _config.MinSendInterval;
					}
					isWaitSignaled = _waitSignal.WaitOne(interval);
					// The package list is built after every wait, including the final one after
					// Stop. Only the first package is sent per pass, so the loop still makes that
					// one send after being signaled.
					packages = _dataCache.BuildPackage();
					if(packages.Count == 0)
					{
						// When nothing is waiting, the next wait is the maximum interval.
						interval = _config.MaxSendInterval;
						continue;
					}

					Debug.Log(string.Format(
						"[Analytics Data] Interval: {0}, Count: {1}", interval, packages.Count));
					byte[] package = packages[0];
					sendResult = _service.SendData(package);
					switch(sendResult)
					{
					case ResultType.OK:
						interval = _config.MaxSendInterval / packages.Count;
						retryCount = 0;
						packages.RemoveAt(0);
						break;
					case ResultType.ServiceError:
					case ResultType.Retry:
						retryCount++;
						interval = _config.MinSendInterval * retryCount;
						break;
					case ResultType.NetworkError:
					case ResultType.Timeout:
						retryCount++;
						interval = _config.MinSendInterval << Math.Min(retryCount, 16);
						break;
					// Any other result waits the maximum interval and leaves retryCount unchanged.
					default:
						interval = _config.MaxSendInterval;
						break;
					}
					Debug.Log(string.Format("[Analytics Data] SendResult: {0}", sendResult));
				}
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				// Runs after both a normal stop and an exception, so data not yet sent is written
				// to the cache file before the cache is cleared.
				_waitSignal.Close();
				_waitSignal = null;
				_dataCache.SaveToCacheFile();
				_dataCache.Clear();
				Debug.Log("Analytics service stop!!");
			}
		}

		private AnalyticsDataCache						_dataCache;
		private AnalyticsServiceAgentConfig				_config;
		private IAnalyticsService						_service;
		private Thread									_thread;
		private AutoResetEvent							_waitSignal;
	}

	public class AnalyticsServiceAgentConfig
	{
		public AnalyticsServiceAgentConfig()
		{
		}

		public int MaxSendInterval { get; set; }
		public int MinSendInterval { get; set; }
		public int LingerTime { get; set; }
	}
}
