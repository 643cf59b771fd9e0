/*
 * Content updater that takes an A/B resolution to check for and start updates, and exposes
 * progress, outcome, error and last update size, with an abort call.
 */
using System;
using Zenmetor.ABTesting;

namespace Zenmetor.DynamicContentPipeline
{
	public interface ICustomDynamicContent
	{
		void StartContentUpdate(ABTestingResolution resolution);

		void CheckForUpdates(ABTestingResolution resolution);

		float Progress { get; }

		bool IsInProgress { get; }

		bool Result { get; }

		Exception Error { get; }

		long LastUpdateSize { get; }

		void InvalidateLastCheckReport();

		void Abort();
	}
}
