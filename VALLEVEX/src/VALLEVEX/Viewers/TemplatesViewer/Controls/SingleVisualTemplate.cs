using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using VALLEVEX.Controls.SVEEditor;
using VALLEVEX.Data;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Static;

namespace VALLEVEX.Viewers.TemplatesViewer.Controls
{
    /// <summary>
    /// One beat of the template editor, drawn like the current beat of a template tile: one band
    /// per analysed channel. It also knows the beat's prematurity and whether it is an isolated S.
    /// </summary>
    public class SingleVisualTemplate : ListBoxItem
    {
        private readonly Canvas stripCanvas = new Canvas();
        private readonly double timeScale;
        private readonly double amplitudeScale;

        public SingleVisualTemplate(Beat beat, double scale, double gain)
        {
            Beat = beat;
            timeScale = FileData.IsInitialized
                ? global::DisplayMetrics.ScreenMetrics.ScaleByDotPitch(scale, FileData.SampleRate)
                : 1d;
            amplitudeScale = global::DisplayMetrics.ScreenMetrics.HeightMillimetersToPixels(gain);

            int index = Collections.GlobalBeatsList.IndexOf(beat.refSample);
            Prematurity = PrematurityAfterAnalysis.CalculatePrematurity(index);
            // An S beat whose neighbours are not S, as in PrematurityAfterAnalysis.
            IsIsolated = beat.annotation == Annotation.S
                         && (index < 1 || Collections.GlobalBeatsList[index - 1].annotation != Annotation.S)
                         && (index < 0 || index + 1 >= Collections.GlobalBeatsList.Count
                             || Collections.GlobalBeatsList[index + 1].annotation != Annotation.S);

            Width = 130;
            Height = 160;
            stripCanvas.Background = global::DisplayMetrics.ScreenMetrics.GridBrushForWPF;
            stripCanvas.ClipToBounds = true;
            Content = stripCanvas;
            stripCanvas.SizeChanged += (s, e) => DrawStrips();
        }

        public Beat Beat { get; private set; }

        public bool IsIsolated { get; private set; }

        public int Prematurity { get; private set; }

        public void DrawStrips()
        {
            stripCanvas.Children.Clear();
            if (!(stripCanvas.ActualWidth > 0))
                return;
            List<bool> analyzedChannels = ReportData.CurrentAnalysisData.AnalyzedChannels;
            var waveformRenderer = new global::Ecg.Rendering.WaveformRenderer(timeScale, amplitudeScale);
            int channels = 0;
            for (int i = 0; i < analyzedChannels.Count; i++)
                if (analyzedChannels[i]) channels++;
            int channelCounter = 0;
            for (int i = 0; i < analyzedChannels.Count; i++)
            {
                if (!analyzedChannels[i]) continue;
                stripCanvas.Children.Add(waveformRenderer.BuildWaveformLine(Beat, i,
                    stripCanvas.ActualHeight / (channels * 2) * (channelCounter * 2 + 1),
                    stripCanvas.ActualWidth, string.Empty));
                channelCounter++;
            }
        }
    }
}
