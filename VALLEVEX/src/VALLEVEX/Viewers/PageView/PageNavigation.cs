/*
 * Moves the CurrentBeatRefSample of a WicEcgItem by one line, one page, one beat, or to the start
 * or end of the data. Positions are clamped to the range 0 to FileData.ChannelLength - 1. Each
 * move does nothing unless IsMovingCanBeDone holds. The constructor subscribes to
 * Nerves.NewFileLoaded so that every newly loaded file starts at sample 0.
 */
using System;
using System.Runtime.CompilerServices;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;
namespace VALLEVEX.Viewers.PageView
{
	public class PageNavigation
	{
		public PageNavigation(WicEcgItem wic)
		{
			this._wic = wic;
			Nerves.NewFileLoaded += this.OnNewFileLoaded;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnNewFileLoaded(object sender, EventArgs e)
		{
			this.MoveToStart();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ScrollLeft()
		{
			if (this.IsMovingCanBeDone)
			{
				// Clamps at 0, e.g. current 300 and SamplesOnLine 500 give 300 - 500 < 0, so 0.
				this._wic.CurrentBeatRefSample = ((this._wic.CurrentBeatRefSample - this._wic.SamplesOnLine < 0L) ? 0L : (this._wic.CurrentBeatRefSample - this._wic.SamplesOnLine));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ScrollRight()
		{
			if (this.IsMovingCanBeDone)
			{
				// Clamps at the last sample, e.g. ChannelLength 10000, current 9800 and
				// SamplesOnLine 500 give 10300 > 9999, so 9999.
				this._wic.CurrentBeatRefSample = ((this._wic.CurrentBeatRefSample + (long)this._wic.SamplesOnLine > FileData.ChannelLength - 1L) ? (FileData.ChannelLength - 1L) : (this._wic.CurrentBeatRefSample + (long)this._wic.SamplesOnLine));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PageDown()
		{
			if (this.IsMovingCanBeDone)
			{
				this._wic.CurrentBeatRefSample = ((this._wic.CurrentBeatRefSample + (long)this._wic.SamplesOnPage > FileData.ChannelLength - 1L) ? (FileData.ChannelLength - 1L) : ((long)this._wic.SamplesOnPage + this._wic.CurrentBeatRefSample));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void PageUp()
		{
			if (this.IsMovingCanBeDone)
			{
				this._wic.CurrentBeatRefSample = ((this._wic.CurrentBeatRefSample - (long)this._wic.SamplesOnPage < 0L) ? 0L : (this._wic.CurrentBeatRefSample - (long)this._wic.SamplesOnPage));
			}
		}

		private bool IsMovingCanBeDone
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Even moves that ignore beats need a non-empty beat list, and they also need the
				// control to have a nonzero width and height.
				return FileData.IsInitialized && Collections.GlobalBeatsList.Count > 0 && this._wic.Width > 0.0 && this._wic.Height > 0.0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void MoveToNextBeat()
		{
			if (this.IsMovingCanBeDone)
			{
				int num = Collections.GlobalBeatsList.IndexOf(this._wic.CurrentBeatRefSample);
				// At the last beat the index stays put; a negative num gives num + 1, so -1 lands
				// on the first beat.
				int index = (num + 1 >= Collections.GlobalBeatsList.Count) ? num : (num + 1);
				this._wic.CurrentBeatRefSample = Collections.GlobalBeatsList[index].refSample;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void MoveToPreviousBeat()
		{
			if (this.IsMovingCanBeDone)
			{
				int num = Collections.GlobalBeatsList.IndexOf(this._wic.CurrentBeatRefSample);
				// Stays on the first beat, and any negative num also maps to index 0.
				int index = (num <= 0) ? 0 : (num - 1);
				this._wic.CurrentBeatRefSample = Collections.GlobalBeatsList[index].refSample;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void MoveToStart()
		{
			if (this.IsMovingCanBeDone)
			{
				// This is also what runs on NewFileLoaded, so if no beats exist yet the position
				// is left unchanged.
				this._wic.CurrentBeatRefSample = 0L;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void MoveToEnd()
		{
			if (this.IsMovingCanBeDone)
			{
				this._wic.CurrentBeatRefSample = FileData.ChannelLength - 1L;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
			Platform.StubHolder.DoNothing();
		}

		private WicEcgItem _wic;

		public enum Direction
		{
			Up,
			Down
		}
	}
}
