/*
 * Adapts a BackgroundWorker to ICancelProvider, so model code can check CancellationPending
 * without referencing the worker itself.
 */
using System.ComponentModel;
using SyviTec.Model;

namespace SyviTec.GUIViewAndController.GUI.Forms
{
	internal class ExecutionCancellator : ICancelProvider
	{
		private BackgroundWorker _backgroundWorker;

		public ExecutionCancellator(BackgroundWorker wrappedBckWorker)
		{
			_backgroundWorker = wrappedBckWorker;
		}

		public bool IsCancelRequested
		{
			get { return _backgroundWorker.CancellationPending; }
		}
	}
}
