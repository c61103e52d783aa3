/*
 * Shows one beat template as a selectable list-box tile. The current beat is drawn as one waveform
 * strip per analyzed channel, and the tile can switch to an overlay view rendered by a
 * BackgroundWorker. Dependency properties drive the display: changes to the annotation, current
 * beat, gain or scale update shared fields and call DrawStrips, while IsShowSuper swaps the
 * canvases and starts or cancels the worker. Loaded completes setup from the Template in
 * DataContext. Selecting the tile unlocks its combo and scrollbar, and dragging a selected tile
 * starts a move drag over the main window's content.
 */
namespace VALLEVEX.Viewers.TemplatesViewer.Controls
{
    public partial class ItemTemplateControl :
        System.Windows.Controls.ListBoxItem,
        System.Windows.Markup.IComponentConnector
    {


        /// <summary>
        /// The template this tile shows. The parameterless constructor puts a placeholder here, and
        /// the four-argument constructor and Loaded replace it. DrawStrips, the worker and the
        /// property callbacks all read BEATsList or TemplateAnnotation from it.
        /// </summary>
        public VALLEVEX.Data.Objects.Template template;

               /// <summary>
               /// Renders the overlay view off the UI thread. It is created in the constructor and
               /// wired in InitializeRenderWorker during Loaded. ShowLoadingSpinner starts it, and
               /// it is cancelled when IsShowSuper turns false or Clear runs. Its IsBusy flag also
               /// keeps PreviewMouseMove from starting a drag.
               /// </summary>
               public System.ComponentModel.BackgroundWorker _worker;
            /// <summary>
            /// Vertical scale handed to WaveformRenderer, set from Gain through
            /// HeightMillimetersToPixels; it stays 0 until Gain first changes.
            /// </summary>
            private double _amplitudeScale;
            /// <summary>
            /// Horizontal scale handed to WaveformRenderer, set by the Scale callback: 1 while
            /// FileData is not initialized, otherwise derived from Scale and the sample rate.
            /// </summary>
            private double _timeScale;

            /// <summary>
            /// Default is Annotation.Q, so a change callback runs only when the assigned annotation
            /// differs from that default or from the last value.
            /// </summary>
            public static readonly System.Windows.DependencyProperty
           ItemAnnotationProperty = System.Windows.DependencyProperty.Register(
                  global::Resources2.StringTable.ubw(121242), typeof(VALLEVEX.Data.Annotation), typeof(ItemTemplateControl),
                   new System.Windows.UIPropertyMetadata(VALLEVEX.Data.Annotation.Q, OnChangeItemAnnotationProperty));

            public VALLEVEX.Data.Annotation ItemAnnotation
            {
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return (VALLEVEX.Data.Annotation)
                     this.GetValue(ItemTemplateControl.ItemAnnotationProperty);
                }
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set
                {
                    this.SetValue(ItemTemplateControl.ItemAnnotationProperty, value);
                }
            }

            /// <summary>
            /// Keeps the combo, the template and the display in step with a new annotation. It
            /// selects the matching combo entry, writes the value into template.TemplateAnnotation,
            /// leaves the overlay view and redraws the strips.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private static void OnChangeItemAnnotationProperty(
                System.Windows.DependencyObject sender,
                System.Windows.DependencyPropertyChangedEventArgs e)
            {

                ItemTemplateControl templateContol =
                    (ItemTemplateControl)sender;

                SetItemAnnotationCombo(templateContol, (VALLEVEX.Data.Annotation)e.NewValue);
                templateContol.template.TemplateAnnotation =
                    (VALLEVEX.Data.Annotation)e.NewValue;
                // This fires OnChangeIsShowSuperProperty only if the overlay was showing; that
                // callback then cancels a busy worker, shows stripCanvas and unlocks the combo and
                // scrollbar.
                templateContol.IsShowSuper = false;

                templateContol.DrawStrips();

            }
            /// <summary>
            /// Selects the combo entry whose text equals value.ToString(); the entries are the
            /// TextBlocks Loaded adds, one per enum name. If nothing matches, for example before
            /// Loaded has filled the combo, the selection is left as it was. A new selection raises
            /// annotationCombo_SelectionChanged, which sets ItemAnnotation to the same value, so no
            /// second property callback follows.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private static void SetItemAnnotationCombo(
                ItemTemplateControl templateContol,
                VALLEVEX.Data.Annotation value
                )
            {
                foreach (object item in templateContol.annotationCombo.Items)
                {
                    // Only TextBlocks carry an annotation name, so any other item is passed over.
                    if (!(item is System.Windows.Controls.TextBlock)) continue;
                    if (
                        !(item as System.Windows.Controls.TextBlock)
                            .Text.Equals(value.ToString()))
                    { continue; }
                    templateContol.annotationCombo.SelectedValue = item;
                    break;
                }
            }

            /// <summary>
            /// Default 0. Loaded sets it to the template's beat count, and DrawStrips uses it as
            /// the upper bound for CurrentBeatIndex.
            /// </summary>
            public static readonly System.Windows.DependencyProperty
               BeatNumberProperty = System.Windows.DependencyProperty.Register(
                  global::Resources2.StringTable.ubw(121274), typeof(int), typeof(ItemTemplateControl),
                   new System.Windows.UIPropertyMetadata(0, OnChangeBeatNumberProperty));

            public int BeatsNumber
            {
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return (int)
                     this.GetValue(ItemTemplateControl.BeatNumberProperty);
                }
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set
                {
                    this.SetValue(ItemTemplateControl.BeatNumberProperty, value);
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private static void OnChangeBeatNumberProperty(
                System.Windows.DependencyObject sender,
                System.Windows.DependencyPropertyChangedEventArgs e)
            {

                ItemTemplateControl templateContol =
                    (ItemTemplateControl)sender;
            }

            /// <summary>
            /// The index is 1-based and defaults to 1. Its callback copies the beat's refSample,
            /// moves the scrollbar and redraws.
            /// </summary>
            public static readonly System.Windows.DependencyProperty
           CurrentBeatIndexProperty = System.Windows.DependencyProperty.Register(
                  global::Resources2.StringTable.ubw(121298), typeof(int), typeof(ItemTemplateControl),
                   new System.Windows.UIPropertyMetadata(1, OnChangeCurrentBeatIndexProperty));

            /// <summary>
            /// индекс текущего бита
            /// </summary>
            public int CurrentBeatIndex
            {
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return (int)
                     this.GetValue(ItemTemplateControl.CurrentBeatIndexProperty);
                }
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set
                {
                    this.SetValue(ItemTemplateControl.CurrentBeatIndexProperty, value);
                }
            }

            /// <summary>
            /// Maps the 1-based index onto BEATsList, so it expects a value from 1 to
            /// BEATsList.Count whenever the list has beats. For example, index 3 reads
            /// BEATsList[2].refSample and puts the scrollbar at 3. With an empty list nothing
            /// changes and the previous drawing stays.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private static void OnChangeCurrentBeatIndexProperty(
                System.Windows.DependencyObject sender,
                System.Windows.DependencyPropertyChangedEventArgs e)
            {

                ItemTemplateControl templateContol =
                    (ItemTemplateControl)sender;
                if (templateContol.template.BEATsList.Count > 0)
                {
                    templateContol.CurrentBeatRefSample =
                        templateContol.template.BEATsList[(int)e.NewValue - 1].refSample;
                    // Keeps the scrollbar in step when the index is set from code rather than by
                    // scrolling.
                    templateContol.beatScroll.Value = (int)e.NewValue;
                    templateContol.DrawStrips();
                }
            }

            /// <summary>
            /// Default false, so a tile starts in the strip view.
            /// </summary>
            public static readonly System.Windows.DependencyProperty
          IsShowSuperProperty = System.Windows.DependencyProperty.Register(
                  global::Resources2.StringTable.ubw(121334), typeof(bool), typeof(ItemTemplateControl),
                   new System.Windows.UIPropertyMetadata(false, OnChangeIsShowSuperProperty));

            public bool IsShowSuper
            {
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return (bool)
                     this.GetValue(ItemTemplateControl.IsShowSuperProperty);
                }
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set
                {
                    this.SetValue(ItemTemplateControl.IsShowSuperProperty, value);
                }
            }

            /// <summary>
            /// Swaps the two canvases. Turning the overlay on hides the strips, locks the combo and
            /// scrollbar, and starts the render through ShowLoadingSpinner. Turning it off cancels
            /// a busy worker that allows cancellation, shows the strips again, redraws and unlocks
            /// both controls.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private static void OnChangeIsShowSuperProperty(
                System.Windows.DependencyObject sender,
                System.Windows.DependencyPropertyChangedEventArgs e)
            {

                ItemTemplateControl templateContol =
                    (ItemTemplateControl)sender;

                if ((bool)e.NewValue)
                {
                    templateContol.superCanvas.Visibility = System.Windows.Visibility.Visible;
                    templateContol.stripCanvas.Visibility = System.Windows.Visibility.Collapsed;
                    templateContol.annotationCombo.IsEnabled = false;
                    templateContol.ShowLoadingSpinner();
                    templateContol.beatScroll.IsEnabled = false;
                }
                else
                {
                    // Cancellation is cooperative. DoWork checks CancellationPending once per
                    // beat, and RunWorkerCompleted then skips placing the image but still restores
                    // the cursor.
                    if (templateContol._worker.IsBusy)
                        if (templateContol._worker.WorkerSupportsCancellation)
                            templateContol._worker.CancelAsync();

                    templateContol.superCanvas.Visibility =
                        System.Windows.Visibility.Collapsed;
                    templateContol.stripCanvas.Visibility =
                        System.Windows.Visibility.Visible;

                    templateContol.DrawStrips();
                    templateContol.annotationCombo.IsEnabled =
                        true;
                    templateContol.beatScroll.IsEnabled = true;
                }

            }

            /// <summary>
            /// Holds the refSample of the beat on show; the CurrentBeatIndex callback copies it
            /// from BEATsList.
            /// </summary>
            public static readonly System.Windows.DependencyProperty
           CurrentBeatRefSampleProperty = System.Windows.DependencyProperty.Register(
                  global::Resources2.StringTable.ubw(98176), typeof(long), typeof(ItemTemplateControl),
                   new System.Windows.UIPropertyMetadata(0L, OnChangeCurrentBeatRefSampleProperty));

            public long CurrentBeatRefSample
            {
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return (long)
                     this.GetValue(ItemTemplateControl.CurrentBeatRefSampleProperty);
                }
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set
                {
                    this.SetValue(ItemTemplateControl.CurrentBeatRefSampleProperty, value);
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private static void OnChangeCurrentBeatRefSampleProperty(
                System.Windows.DependencyObject sender,
                System.Windows.DependencyPropertyChangedEventArgs e)
            {

                ItemTemplateControl templateContol =
                    (ItemTemplateControl)sender;
            }

            /// <summary>
            /// Fills superCanvas with a heading and a spinner sized to canvasGrid, sets the wait
            /// cursor and starts the overlay render. The canvas is cleared in every case. If the
            /// worker is still running, the method returns with the canvas empty, because
            /// RunWorkerAsync throws InvalidOperationException on a busy BackgroundWorker.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void ShowLoadingSpinner()
            {
                superCanvas.Children.Clear();

                if (_worker.IsBusy)
                {
                    return;
                }

                System.Windows.Controls.Grid superGrid = new
                    System.Windows.Controls.Grid();
                // A Canvas does not size its children, so the grid copies canvasGrid's current
                // size to fill the area.
                superGrid.Height = canvasGrid.ActualHeight;
                superGrid.Width = canvasGrid.ActualWidth;
                System.Windows.Controls.TextBlock info = new
                    System.Windows.Controls.TextBlock();
                info.Text =
                    "Строка оценок итогового бита формируется...";
                info.FontSize = 14;
                info.FontWeight = System.Windows.FontWeights.Bold;
                info.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                info.HorizontalAlignment= System.Windows.HorizontalAlignment.Center;
                info.Margin = new System.Windows.Thickness(0,20,0,10);
                superGrid.Children.Add(info);
                LanriLio.Controls.Spinner spin = new LanriLio.Controls.Spinner();
                spin.VerticalAlignment= System.Windows.VerticalAlignment.Stretch;
                spin.HorizontalAlignment= System.Windows.HorizontalAlignment.Stretch;
                spin.Margin = new System.Windows.Thickness(20,20,20,20);
                superGrid.Children.Add(spin);
                superCanvas.Children.Add(superGrid);

                // The wait cursor stays until RenderWorker_RunWorkerCompleted copies the main
                // window's cursor back, whether or not the run was cancelled.
                this.Cursor = System.Windows.Input.Cursors.Wait;

                _worker.RunWorkerAsync();
            }
            /// <summary>
            /// Redraws the current beat as one waveform line per analyzed channel, stacked top to
            /// bottom, then updates the counter text. It draws nothing, and leaves the counter
            /// unchanged, when the index is below 0 or above BeatsNumber, or while canvasGrid has
            /// no positive width yet, as before the first layout.
            /// </summary>
            public void DrawStrips()
            {
                if (CurrentBeatIndex < 0)
                    return;
                if (CurrentBeatIndex > BeatsNumber ||
                    !(canvasGrid.ActualWidth > 0))
                    return;

                //Инициализация окружения
                stripCanvas.Children.Clear();
                // One flag per channel comes from the shared report data; only channels flagged
                // true get a line.
                System.Collections.Generic.List<bool> analyzedChannels =
                    VALLEVEX.Data.Static.ReportData.CurrentAnalysisData.AnalyzedChannels;

                // One renderer serves every channel, so all lines share the time and amplitude
                // scales set by the Scale and Gain callbacks.
                global::Ecg.Rendering.WaveformRenderer waveformRenderer = new global::Ecg.Rendering.WaveformRenderer
                    (_timeScale, _amplitudeScale);

                // The total must be known first, because each line's vertical position depends on
                // it.
                int channels = 0;
                for (int i = 0; i < analyzedChannels.Count; i++)
                    if (analyzedChannels[i]) channels++;

                int channel_counter = 0;
                for (int i = 0; i < analyzedChannels.Count; i++)
                {
                    if (!analyzedChannels[i]) continue;

                    // Each line is centred in its own band: with height H and n channels, the k-th
                    // drawn line sits at H/(2n)*(2k+1). For H = 180 and 3 channels that gives 30,
                    // 90 and 150. The beat is BEATsList[CurrentBeatIndex - 1], so index 1 draws
                    // the first beat. With no analyzed channel this call never runs, so the zero
                    // divisor is never reached.
                    stripCanvas.Children.Add(waveformRenderer.BuildWaveformLine(
                        template.BEATsList[CurrentBeatIndex - 1], i,
                        this.canvasGrid.ActualHeight /
                        ((channels) * 2) * (channel_counter * 2 + 1),
                        this.canvasGrid.ActualWidth,
                        string.Empty));

                    // Only drawn channels are counted, so a skipped channel leaves no empty band.
                    channel_counter++;
                }

                // Shows the 1-based position against the total; the third of ten beats gives "3 из
                // 10".
                currentBeatText.Text =     CurrentBeatIndex.ToString() +
   @" из " +
                    BeatsNumber.ToString();
            }
            /// <summary>
            /// Removes any Effect set on the tile when keyboard focus leaves it.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            protected override void OnLostFocus(System.Windows.RoutedEventArgs e)
            {
                this.Effect = null;
            }

            /// <summary>
            /// Scrolling goes through CurrentBeatIndex so that its callback does the redraw. The
            /// cast truncates, so a thumb at 2.7 selects beat 2.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void beatScroll_Scroll(
                object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
            {
                CurrentBeatIndex = (int)e.NewValue;
            }
            /// <summary>
            /// Runs when the tile is selected. The scrollbar is enabled only for more than one beat
            /// and an unchecked modeCheck, and the combo only while the overlay is hidden; a tile
            /// with no beats keeps both locked. If the tile also has keyboard focus, it redraws and
            /// replays the index callback with equal old and new values, which refreshes
            /// CurrentBeatRefSample and the scrollbar position.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void GotCustomFocus()
            {
                if (BeatsNumber > 0)
                {
                    if (BeatsNumber > 1 && !modeCheck.IsChecked.Value)
                    {
                        beatScroll.IsEnabled = true;
                    }
                    annotationCombo.IsEnabled = !IsShowSuper;
                }

                if (this.IsFocused)
                {
                    DrawStrips();
                    OnChangeCurrentBeatIndexProperty(this,
                        new System.Windows.DependencyPropertyChangedEventArgs(
                            CurrentBeatIndexProperty, CurrentBeatIndex, CurrentBeatIndex));
                }
            }


            /// <summary>
            /// Runs on deselection and locks both inputs, so beat and annotation changes reach only
            /// the selected tile.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void LostCustomFocus()
            {
                beatScroll.IsEnabled = false;
                annotationCombo.IsEnabled = false;
            }

            public double Gain
            {
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return (double)
                     this.GetValue(ItemTemplateControl.GainProperty);
                }
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set
                {
                    this.SetValue(ItemTemplateControl.GainProperty, value);
                }
            }

            /// <summary>
            /// Static fields initialize in text order, but the Gain accessors use this field only
            /// at run time, so declaring it after the property is harmless.
            /// </summary>
            public static readonly System.Windows.DependencyProperty
           GainProperty = System.Windows.DependencyProperty.Register(
                  "Gain", typeof(double), typeof(ItemTemplateControl),
                   new System.Windows.UIPropertyMetadata(0d, OnChangeGainProperty));

            /// <summary>
            /// Converts the new gain with ScreenMetrics.HeightMillimetersToPixels into
            /// _amplitudeScale, leaves the overlay view and redraws the strips at the new height.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private static void OnChangeGainProperty(
                System.Windows.DependencyObject sender,
                System.Windows.DependencyPropertyChangedEventArgs e)
            {

                ItemTemplateControl templateContol =
                    (ItemTemplateControl)sender;

                //Увеличиваем пиксель
                templateContol._amplitudeScale =
                    global::DisplayMetrics.ScreenMetrics.HeightMillimetersToPixels((double)e.NewValue);
                templateContol.IsShowSuper = false;

                templateContol.DrawStrips();

            }


            /// <summary>
            /// Default 0. The callback runs only on a change, so _timeScale stays 0 until Scale is
            /// set to a value other than 0.
            /// </summary>
            public static readonly System.Windows.DependencyProperty
           ScaleProperty = System.Windows.DependencyProperty.Register(
                  "Scale", typeof(double), typeof(ItemTemplateControl),
                   new System.Windows.UIPropertyMetadata(0d, OnChangeScaleProperty));

            public double Scale
            {
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return (double)this.GetValue(ItemTemplateControl.ScaleProperty);
                }
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set
                {
                    this.SetValue(ItemTemplateControl.ScaleProperty, value);
                }
            }

            /// <summary>
            /// Sets _timeScale to 1 first, so that value applies while FileData is not initialized.
            /// Once it is initialized, ScaleByDotPitch of the new value and the file's sample rate
            /// replaces it. Then the overlay is left and the strips are redrawn.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private static void OnChangeScaleProperty(
                System.Windows.DependencyObject sender,
                System.Windows.DependencyPropertyChangedEventArgs e)
            {

                ItemTemplateControl templateContol =
                    (ItemTemplateControl)sender;
                templateContol._timeScale = 1d;
                if (VALLEVEX.Data.Static.FileData.IsInitialized)
                    templateContol._timeScale =
                        global::DisplayMetrics.ScreenMetrics.ScaleByDotPitch(
                        (double)e.NewValue, VALLEVEX.Data.Static.FileData.SampleRate);

                templateContol.IsShowSuper = false;
                templateContol.DrawStrips();
            }

            /// <summary>
            /// No change callback: the value is only stored. Loaded overwrites it with
            /// template.TemplateId and shows it in currentTemplateNumber.
            /// </summary>
            public static readonly System.Windows.DependencyProperty
           TemplateNumberProperty = System.Windows.DependencyProperty.Register(
                  global::Resources2.StringTable.ubw(121360), typeof(int), typeof(ItemTemplateControl),
                   new System.Windows.UIPropertyMetadata(0));

            public int TemplateNumber
            {
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return (int)
                     this.GetValue(ItemTemplateControl.TemplateNumberProperty);
                }
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set
                {
                    this.SetValue(ItemTemplateControl.TemplateNumberProperty, value);
                }
            }

            /// <summary>
            /// Creates a placeholder template so that template is not null before a real one
            /// arrives, creates the worker, and calls InitializeControl before InitializeComponent.
            /// The remaining setup waits for Loaded, when the DataContext and the element sizes are
            /// known.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public ItemTemplateControl()
            {
                template = new VALLEVEX.Data.Objects.Template(
                    VALLEVEX.Data.Annotation.Q, -1, VALLEVEX.Data.Objects.Template.TemplateStatus.Default);
                this._worker = new System.ComponentModel.BackgroundWorker();
                _dragStartPoint = new System.Windows.Point();
                InitializeControl(this);

                InitializeComponent();

                canvasGrid.Focusable = true;

                // Most wiring happens in ItemTemplateControl_Loaded, which reads the template back
                // from DataContext.
                this.Loaded += new System.Windows.RoutedEventHandler(ItemTemplateControl_Loaded);
            }

            /// <summary>
            /// A tile of the templates viewer for one template. The template is also the
            /// DataContext, which Loaded reads back.
            /// </summary>
            public ItemTemplateControl(VALLEVEX.Data.Annotation annotation,
                TemplatesViewer viewer, VALLEVEX.Data.Objects.Template template, int templateNumber)
                : this()
            {
                // The field and DataContext get the same template; Loaded later reads DataContext
                // back into the field.
                this.template = template;
                this.DataContext = template;
                TemplateNumber = templateNumber;
                // This fires the callback only if annotation differs from the default Q, and then
                // it overwrites template.TemplateAnnotation; the combo is still empty, so no entry
                // is selected. If annotation is Q nothing is written, and Loaded later adopts the
                // template's own annotation.
                ItemAnnotation = annotation;
            }

            /// <summary>
            /// The mark state of the tile's template.
            /// </summary>
            public VALLEVEX.Data.Objects.Template.TemplateStatus Status
            {
                get { return template.Status; }
                set { template.Status = value; }
            }

            /// <summary>
            /// Stops an unfinished overlay render and drops what the tile has drawn.
            /// </summary>
            public void Clear()
            {
                // Cancels only if the worker allows it. RunWorkerCompleted then sees the
                // cancellation and does not refill the overlay that is cleared below.
                if (_worker.IsBusy && _worker.WorkerSupportsCancellation)
                    _worker.CancelAsync();
                stripCanvas.Children.Clear();
                superCanvas.Children.Clear();
            }
            #region Dragable Template Control
            /// <summary>
            /// Pointer position in main-window coordinates at the last left-button press;
            /// PreviewMouseMove measures drag distance from it.
            /// </summary>
            private System.Windows.Point _dragStartPoint;
            /// <summary>
            /// True while StartDrag is blocked in DoDragDrop, so PreviewMouseMove cannot start a
            /// second drag.
            /// </summary>
            private bool _isDragging = false;
            /// <summary>
            /// Image of the tile that follows the pointer; it is non-null only during a drag.
            /// </summary>
            DragAdorner _adorner;
            System.Windows.Documents.AdornerLayer _Layer;
            System.Windows.FrameworkElement _DragScope;
            /// <summary>
            /// Set when the pointer leaves the drag scope's content bounds, which makes
            /// QueryContinueDrag cancel the drag; StartDrag resets it on every drag.
            /// </summary>
            private bool _DisableDrop = false;
            /// <summary>
            /// The element a drag is tracked over; StartDrag sets it to the main window's content.
            /// </summary>
            public System.Windows.FrameworkElement DragScope
            {
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get
                {
                    return _DragScope;
                }
                [System.Runtime.CompilerServices.MethodImpl(
                    System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set
                {
                    this._DragScope = value;
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void root_Drop(object sender, System.Windows.DragEventArgs e)
            {
            }
            /// <summary>
            /// Once DragLeave has flagged the pointer as outside, this cancels the whole DoDragDrop
            /// loop.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void DragScope_QueryContinueDrag(
                object sender, System.Windows.QueryContinueDragEventArgs args)
            {
                if (this._DisableDrop)
                {
                    args.Action = System.Windows.DragAction.Cancel;
                    args.Handled = true;
                }
            }
            /// <summary>
            /// DragLeave also arrives from child elements as the pointer crosses them. It therefore
            /// acts only on events whose source is the scope itself, and only when the pointer is
            /// outside the scope's content bounds.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void DragScope_DragLeave(object sender, System.Windows.DragEventArgs e)
            {
                if (e.OriginalSource == this.DragScope)
                {
                    System.Windows.Point position = e.GetPosition(this.DragScope);
                    System.Windows.Rect dragScopeRect = System.Windows.Media.VisualTreeHelper.GetContentBounds(this.DragScope);
                    if (!dragScopeRect.Contains(position))
                    {
                        this._DisableDrop = true;
                        e.Handled = true;
                    }
                }
            }
            /// <summary>
            /// On every drag-over, moves the adorner to the pointer position measured against the
            /// scope.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void DragScope_PreviewDragOver(object sender, System.Windows.DragEventArgs e)
            {
                if (this._adorner != null)
                {
                    this._adorner.LeftOffset = e.GetPosition(this.DragScope).X;
                    this._adorner.TopOffset = e.GetPosition(this.DragScope).Y;
                }
            }
            /// <summary>
            /// Runs a move drag of this tile over the main window's content. It turns AllowDrop on,
            /// attaches the drag-over, leave and query handlers to the scope, and shows the
            /// adorner. The data object carries the tile itself, so a drop target receives this
            /// control.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void StartDrag(System.Windows.Input.MouseEventArgs e)
            {
                this.DragScope = System.Windows.Application.Current.MainWindow.Content as System.Windows.FrameworkElement;
                // The scope's AllowDrop setting is remembered so it can be put back after the
                // drag.
                bool dragScopePreviousAllow = this.DragScope.AllowDrop;
                this.DragScope.AllowDrop = true;
                System.Windows.DragEventHandler dragOver = new System.Windows.DragEventHandler(DragScope_PreviewDragOver);
                this.DragScope.PreviewDragOver += dragOver;
                System.Windows.DragEventHandler dragLeave = new System.Windows.DragEventHandler(DragScope_DragLeave);
                this.DragScope.DragLeave += dragLeave;
                System.Windows.QueryContinueDragEventHandler dragQuit = new System.Windows.QueryContinueDragEventHandler(DragScope_QueryContinueDrag);
                this.DragScope.QueryContinueDrag += dragQuit;
                this._adorner = new DragAdorner(this.DragScope, this, true, 0.5);
                this._Layer = System.Windows.Documents.AdornerLayer.GetAdornerLayer(this.DragScope);
                this._Layer.Add(this._adorner);
                this._isDragging = true;
                this._DisableDrop = false;
                System.Windows.DataObject obj = new System.Windows.DataObject(this);
                // DoDragDrop returns only when the drag ends. The lines below then undo every
                // change made to the shared window content, so nothing from this drag stays
                // attached.
                System.Windows.DragDrop.DoDragDrop(this, obj, System.Windows.DragDropEffects.Move);
                this.DragScope.AllowDrop = dragScopePreviousAllow;
                this._Layer.Remove(this._adorner);
                this._adorner = null;
                this.DragScope.DragLeave -= dragLeave;
                this.DragScope.QueryContinueDrag -= dragQuit;
                this.DragScope.PreviewDragOver -= dragOver;
                this._isDragging = false;
            }
            /// <summary>
            /// A tunnelling Preview event records the press point before child controls handle the
            /// click.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private void ItemTemplateControl_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
                this._dragStartPoint = e.GetPosition(System.Windows.Application.Current.MainWindow);
            }
            /// <summary>
            /// Starts a drag only while the left button is held, no drag is running and no overlay
            /// render is busy. The tile must be selected, the pointer must not be over beatScroll
            /// so that scrolling is not taken for a drag, and the pointer must have moved more than
            /// 4 pixels on either axis. A move from (10,10) to (13,15) qualifies through its Y
            /// distance of 5.
            /// </summary>
            private void ItemTemplateControl_PreviewMouseMove(
                object sender, System.Windows.Input.MouseEventArgs e)
            {
                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed &&
                    !this._isDragging &&
                    !this._worker.IsBusy)
                {
                    var mouseCurrentPos = e.GetPosition(System.Windows.Application.Current.MainWindow);
                    var diffX = System.Math.Abs (mouseCurrentPos.X - _dragStartPoint.X);
                    var diffy = System.Math.Abs (mouseCurrentPos.Y - _dragStartPoint.Y);

                    if (this.IsSelected &&
                        !beatScroll.IsMouseOver &&
                        (diffX > 4 || diffy > 4))
                    {
                        StartDrag(e);
                    }
                }
            }
            private void ItemTemplateControl_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
            {
            }
            /// <summary>
            /// Deselection locks the tile's inputs through LostCustomFocus.
            /// </summary>
            private void ItemTemplateControl_Unselected(object sender, System.Windows.RoutedEventArgs e)
            {
                LostCustomFocus();
            }
            /// <summary>
            /// Selection unlocks the inputs and refreshes the drawing through GotCustomFocus.
            /// </summary>
            private void ItemTemplateControl_Selected(object sender, System.Windows.RoutedEventArgs e)
            {
                GotCustomFocus();
            }
            /// <summary>
            /// Runs for size changes of both the tile and stripCanvas. It fits MainGrid inside the
            /// border and padding; any exception from the assignment is swallowed, such as the
            /// ArgumentException a negative width raises on a tile smaller than its border. It then
            /// leaves the overlay, clears superCanvas and redraws the strips at the new size.
            /// </summary>
            private void ItemTemplateControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
            {
                try
                {
                    MainGrid.Width = this.ActualWidth - this.BorderThickness.Left * 2 - this.Padding.Left*2;
                    MainGrid.Height = this.ActualHeight - this.BorderThickness.Top * 2 - this.Padding.Left*2;
                }
                catch { }
                // A resize always returns to the strip view, because the overlay bitmap was
                // rendered at the old canvasGrid size.
                IsShowSuper = false;
                superCanvas.Children.Clear();
                DrawStrips();
            }
            /// <summary>
            /// Parses the chosen TextBlock's text back into an Annotation; Loaded fills the combo
            /// with enum names, so Enum.Parse finds a match. Setting ItemAnnotation runs its
            /// callback only on a real change, and the redraw below runs either way.
            /// </summary>
            private void annotationCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
            {
                ItemAnnotation = (VALLEVEX.Data.Annotation)System.Enum.Parse(typeof(VALLEVEX.Data.Annotation),
                                                             ((System.Windows.Controls.TextBlock)annotationCombo.SelectedItem).Text);
                this.DrawStrips();
            }
        
            /// <summary>
            /// Finishes setup once the tile is in the visual tree. It reads the template from
            /// DataContext, fixes the tile size, fills the annotation combo, hooks the selection,
            /// size and mouse handlers, wires the worker and sets up beat navigation.
            /// </summary>
            private void ItemTemplateControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
            {
                stripCanvas.Background = global::DisplayMetrics.ScreenMetrics.GridBrushForWPF;
                superCanvas.Background = global::DisplayMetrics.ScreenMetrics.GridBrushForWPF;
                // DataContext must hold a Template here, because the lines that follow read from
                // it.
                template = this.DataContext as VALLEVEX.Data.Objects.Template;
                // The fixed size takes effect in the next layout pass, after the SizeChanged
                // handlers below are attached, so that first resize draws the strips.
                this.Height = 200;
                this.Width = 130;
                TemplateNumber = template.TemplateId;
                currentTemplateNumber.Text = global::Resources2.StringTable.ubw(37528) + TemplateNumber.ToString();

                this.SizeChanged +=new System.Windows.SizeChangedEventHandler(ItemTemplateControl_SizeChanged);
                this.stripCanvas.SizeChanged +=new System.Windows.SizeChangedEventHandler(ItemTemplateControl_SizeChanged);
                this.Focusable = true;

                System.Windows.Controls.TextBlock block;
                // Adds one TextBlock per Annotation value, coloured by AnnotationConverter.
                // SetItemAnnotationCombo and annotationCombo_SelectionChanged both depend on each
                // text being the enum name.
                foreach (VALLEVEX.Data.Annotation anno in System.Enum.GetValues(typeof(VALLEVEX.Data.Annotation)))
                {
                    System.Windows.Controls.TextBlock b = new System.Windows.Controls.TextBlock();
                    b.Text = anno.ToString();
                    b.Foreground = VALLEVEX.Data.Converters.AnnotationConverter.AnnotatonToBrush(anno);
                    b.Focusable = false;
                    block = b;
                    annotationCombo.Items.Add(block);
                }

                // If the template's annotation equals the current property value, no callback
                // runs, so the next line selects the combo entry directly.
                ItemAnnotation = template.TemplateAnnotation;
                SetItemAnnotationCombo(this, template.TemplateAnnotation);
this.Unselected += new System.Windows.RoutedEventHandler(ItemTemplateControl_Unselected);
this.Selected +=new System.Windows.RoutedEventHandler(ItemTemplateControl_Selected);
this.PreviewMouseDown +=new System.Windows.Input.MouseButtonEventHandler(ItemTemplateControl_PreviewMouseDown);
// Both inputs stay locked until the tile is selected and GotCustomFocus runs.
beatScroll.IsEnabled = false;
annotationCombo.IsEnabled = false;
            // The worker needs its DoWork handler before ShowLoadingSpinner can start it.
            InitializeRenderWorker();

                // Beat navigation is set up only when the global beat list holds more than one
                // beat. Otherwise BeatsNumber stays 0, and DrawStrips, which needs the default
                // index 1 to be no more than BeatsNumber, draws nothing.
                if (VALLEVEX.Data.Static.Collections.GlobalBeatsList.Count > 1)
                {
                    BeatsNumber = template.BEATsList.Count;
                    beatScroll.Maximum = BeatsNumber;
                    beatScroll.Minimum = 1;
                    beatScroll.SmallChange = 1;
                    beatScroll.SnapsToDevicePixels = true;
                    beatScroll.Value = 1;
                    // On a fresh tile the index already defaults to 1, so no callback fires here;
                    // that is why the scrollbar and the counter are set directly.
                    CurrentBeatIndex = 1;
                    currentBeatText.Text =     CurrentBeatIndex.ToString() +
   @" из " +
                        BeatsNumber.ToString();
                }

                this.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(ItemTemplateControl_PreviewMouseLeftButtonDown);
                this.PreviewMouseMove += new System.Windows.Input.MouseEventHandler(ItemTemplateControl_PreviewMouseMove);
            }
            #endregion

            /// <summary>
            /// Wires the overlay worker. DoWork reads canvasGrid's size on the UI thread, builds a
            /// bitmap of that size, checks for cancellation once per template beat and returns a
            /// frozen BitmapSource. RunWorkerCompleted then places the result on superCanvas.
            /// </summary>
            private void InitializeRenderWorker()
            {		
                this._worker.WorkerSupportsCancellation = true;

                this._worker.DoWork += new System.ComponentModel.DoWorkEventHandler(
			 delegate( object s,
                                        System.ComponentModel.DoWorkEventArgs args)
                {
                    System.ComponentModel.BackgroundWorker worker =
                        s as System.ComponentModel.BackgroundWorker;

                        double width = 0;
                        double height = 0;
                        // ActualWidth and ActualHeight belong to the UI thread, so they are read
                        // through Dispatcher.Invoke, which blocks until both are set.
                        this.Dispatcher.Invoke(new System.Action(delegate
                        {
                            height = canvasGrid.ActualHeight;
                            width = canvasGrid.ActualWidth;
                        }));

					// The casts truncate the sizes: 129.6 by 180.4 becomes a 129 by 180 bitmap.
					System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap((int)width, (int)height, System.Drawing.Imaging.PixelFormat.Format32bppRgb);

                    foreach (VALLEVEX.Data.Objects.Beat result in template.BEATsList)
                    {
                                // Setting args.Cancel makes RunWorkerCompleted see e.Cancelled and
                                // leave superCanvas untouched.
                                if (worker.CancellationPending)
                                {
                                    args.Cancel = true;
                                    return;
                                }
                    }

                    System.Windows.Media.Imaging.BitmapSource image =
                        (System.Windows.Media.Imaging.BitmapSource)global::Rendering.ChartRenderer.ConvertBitmapToSource(bitmap);
                    bitmap.Dispose();
                    // A frozen BitmapSource can be used on the UI thread, where RunWorkerCompleted
                    // runs.
                    image.Freeze();
                    args.Result = image;
});
                this._worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(RenderWorker_RunWorkerCompleted);
            }
            /// <summary>
            /// Unless the run was cancelled, replaces superCanvas's content (the spinner) with an
            /// Image of the result, or leaves it empty if the result is not a BitmapSource, and
            /// keeps the canvas visible. The cursor is restored from the main window in both cases.
            /// </summary>
            private void RenderWorker_RunWorkerCompleted(object sender,
                         System.ComponentModel.RunWorkerCompletedEventArgs e)
            {
                if (!e.Cancelled)
                {
                    superCanvas.Children.Clear();
                    System.Windows.Media.Imaging.BitmapSource image =
                        e.Result as System.Windows.Media.Imaging.BitmapSource;
                    if (image != null)
                    {
                        System.Windows.Controls.Image imageControl = new System.Windows.Controls.Image();
                        imageControl.Source = image;
                        superCanvas.Children.Add(imageControl);
                    }
                    superCanvas.Visibility = System.Windows.Visibility.Visible;
                }
                this.Cursor = System.Windows.Application.Current.MainWindow.Cursor;
            }
        }
    }
