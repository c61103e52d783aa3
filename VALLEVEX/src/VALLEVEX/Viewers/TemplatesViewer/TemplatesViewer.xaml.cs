/*
 * Shows every template of the loaded file as a tile in a list box, and lets the user browse beats,
 * mark templates, change annotations, merge templates and delete beats or templates. The shared
 * GlobalTemplatesList and GlobalBeatsList are the model. Each edit changes those lists first, then
 * either patches the tiles in place or has Init rebuild them: Init clears the panel and creates
 * one ItemTemplateControl per template. Tiles take their Gain and Scale from this viewer through
 * bindings and report their current beat sample back to it. Undo snapshots are recorded before a
 * change, and Nerves flags mark the file as modified or ask for events to be recalculated.
 * ViewMode switches the layout between the tile grid and an editor control added to the main grid.
 */
using VALLEVEX.Controls.AnnotationSelector;
using VALLEVEX.Data;
using VALLEVEX.Data.Collections;
using VALLEVEX.Data.Objects;
using VALLEVEX.Data.Tools.Undo;
using VALLEVEX.Detection;
using VALLEVEX.Viewers.TemplatesViewer.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using static VALLEVEX.Data.Static.Collections;
using TemplateStatus = VALLEVEX.Data.Objects.Template.TemplateStatus;

namespace VALLEVEX.Viewers.TemplatesViewer {
	public partial class TemplatesViewer: UserControl {
		/// <summary>
		/// Set when an edit removes a template. LoadTemplates then skips restoring the old selected
		/// index, which would point at a different tile, and clears the flag.
		/// </summary>
		private bool templatesRemoved;

		/// <summary>
		/// Mark and unmark availability: ResetSingleTemplateCheckBoxes sets these, and
		/// contextMenu_Opened copies them onto the menu items.
		/// </summary>
		public static readonly DependencyProperty CanMarkProperty =
					DependencyProperty.Register(Resources2.StringTable.ubw(123308), typeof(Boolean)
						                    , typeof(TemplatesViewer), new UIPropertyMetadata(true, CanMarkPropertyChanged));
		public static readonly DependencyProperty CanUnMarkProperty =
					DependencyProperty.Register(Resources2.StringTable.ubw(123326), typeof(Boolean)
						                    , typeof(TemplatesViewer), new UIPropertyMetadata(true, CanUnMarkPropertyChanged));
		/// <summary>
		/// Every tile reads Gain and Scale through the bindings made in
		/// SetAllTemplateControlersAndBindings, so changing them here reaches all tiles at once.
		/// </summary>
		public static readonly DependencyProperty GainProperty =
					DependencyProperty.Register(Resources2.StringTable.ubw(64292), typeof(double)
						                    , typeof(TemplatesViewer), new UIPropertyMetadata(10.0, GainPropertyChanged));
		public static readonly DependencyProperty ScaleProperty =
					DependencyProperty.Register(Resources2.StringTable.ubw(1144), typeof(double)
						                    , typeof(TemplatesViewer), new UIPropertyMetadata(25.0, ScalePropertyChanged));
		/// <summary>
		/// Written by the tiles through a OneWayToSource binding and by TemplateItem_MouseDown, so
		/// it follows the beat of the tile used last.
		/// </summary>
		public static readonly DependencyProperty CurrentBeatRefSampleProperty =
		DependencyProperty.Register(Resources2.StringTable.ubw(98176), typeof(int), typeof(TemplatesViewer), new UIPropertyMetadata(0, CurrentBeatRefSamplePropertyChanges));
		public static readonly DependencyProperty IsShowSuperProperty =
					DependencyProperty.Register(Resources2.StringTable.ubw(121334), typeof(Boolean),
						typeof(TemplatesViewer), new UIPropertyMetadata(false, IsShowSuperMenuItemchanged));
		public static readonly DependencyProperty SelectedTemplateProperty =
		DependencyProperty.Register(Resources2.StringTable.ubw(123348), typeof(Template), typeof(TemplatesViewer), new UIPropertyMetadata(new Template()));
		public Template SelectedTemplate {
			get {
				return (Template)GetValue(SelectedTemplateProperty);
			}
			set {
				SetValue(SelectedTemplateProperty, value);

			}
		}

		/// <summary>
		/// The layout for each mode is applied in CoerceViewMode, so each assignment to ViewMode
		/// runs that layout code.
		/// </summary>
		public static readonly DependencyProperty ViewModeProperty =
			DependencyProperty.Register(Resources2.StringTable.ubw(100938), typeof(ViewModes), typeof(TemplatesViewer),
				new UIPropertyMetadata(ViewModes.Templates, ViewModePropertyChanged, CoerceViewMode));
		public ViewModes ViewMode {
			get { return (ViewModes)GetValue(ViewModeProperty); }
			set { SetValue(ViewModeProperty, value); }
		}
		public bool CanMark {
			get { return (Boolean)GetValue(CanMarkProperty); }
			set { SetValue(CanMarkProperty, value); }
		}
		private static void CanMarkPropertyChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e) {
			var me = owner as TemplatesViewer;

		}
		public bool CanUnMark {
			get { return (Boolean)GetValue(CanUnMarkProperty); }
			set { SetValue(CanUnMarkProperty, value); }
		}
		private static void CanUnMarkPropertyChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e) {
			var me = owner as TemplatesViewer;
		}

		public double Gain {
			get { return (double)GetValue(GainProperty); }
			set { SetValue(GainProperty, value); }
		}
		private static void GainPropertyChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e) {
			var me = owner as TemplatesViewer;
		}
		public double Scale {
			get { return (double)GetValue(ScaleProperty); }
			set { SetValue(ScaleProperty, value); }
		}
		private static void ScalePropertyChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e) {
			var me = owner as TemplatesViewer;
		}
		public int CurrentBeatRefSample {
			get { return (int)GetValue(CurrentBeatRefSampleProperty); }
			set { SetValue(CurrentBeatRefSampleProperty, value); }
		}
		private static void CurrentBeatRefSamplePropertyChanges(DependencyObject owner, DependencyPropertyChangedEventArgs e) {
			var me = owner as TemplatesViewer;
		}
		public bool IsShowSuper {
			get { return (bool)GetValue(IsShowSuperProperty); }
			set { SetValue(IsShowSuperProperty, value); }
		}
		/// <summary>
		/// Copies the new value to each tile in the panel so that they all switch together.
		/// </summary>
		private static void IsShowSuperMenuItemchanged(DependencyObject owner, DependencyPropertyChangedEventArgs e) {
			var me = owner as TemplatesViewer;
			foreach (ItemTemplateControl item in me.TemplatesPanel.Items) {
				item.IsShowSuper = (bool)e.NewValue;
			}
		}

		private static void ViewModePropertyChanged(DependencyObject owner, DependencyPropertyChangedEventArgs e) {
			var viewMode = (ViewModes)e.NewValue;
		}

		/// <summary>
		/// Changes the layout here. Templates gives the grid to the tiles, drops the editor control
		/// if one was added and re-enables the other main tabs. Editor hides the tiles and the
		/// strip viewer and disables every unselected tab, so the user stays in the editor until it
		/// is left. The value itself is returned unchanged.
		/// </summary>
		private static object CoerceViewMode(DependencyObject owner, object value) {
			var me = owner as TemplatesViewer;
			var viewMode = (ViewModes)value;
			switch (viewMode) {
				case ViewModes.Templates:
					me.templatesRow.Height = new GridLength(1, GridUnitType.Star);
					me.editorRow.Height = new GridLength(0, GridUnitType.Pixel);
					me.stripViewer.Visibility = Visibility.Visible;
					// OpenTemplateEditor adds the editor control as the second child of mainGrid,
					// so removing index 1 takes it away when there is more than one child.
					if (me.mainGrid.Children.Count > 1) {
						GC.ReRegisterForFinalize(me.mainGrid.Children[1]);
						me.mainGrid.Children.RemoveAt(1);
					}
					foreach (TabItem tabItem in MainWindow.Instance.mainTab.Items) {
						if (!tabItem.IsSelected) {
							tabItem.IsEnabled = true;
						}
					}
					break;
				case ViewModes.Editor:
					foreach (TabItem tabItem in MainWindow.Instance.mainTab.Items) {
						if (!tabItem.IsSelected) {
							tabItem.IsEnabled = false;
						}
					}
					me.templatesRow.Height = new GridLength(0, GridUnitType.Pixel);
					me.stripViewer.Visibility = Visibility.Hidden;
					me.editorRow.Height = new GridLength(1, GridUnitType.Star);
					break;
			}

			return value;
		}

		/// <summary>
		/// Handlers are wired to global Nerves events as well as to local controls. SortTemplates
		/// adds its sort description to the panel's item collection before any tile exists, and it
		/// then applies to tiles added later.
		/// </summary>
		public TemplatesViewer() {
			rif(this);
			InitializeComponent();
			testTxt.Visibility = Visibility.Collapsed;
			TemplatesPanel.SizeChanged += TemplatesPanel_SizeChanged;
			templatesBorder.SizeChanged += TemplatesPanel_SizeChanged;
			Nerves.BeatDeletedEventHandler += TemplatesViewerBeatDeleted;
			Nerves.StripActualSampleselectedEventHandler += UpdatedEvents;
			annotationSelector.ButtonClicked += Annotation_Selector_ButtonClicked;
			menuAnnotationSelector.ButtonClicked += Annotation_Selector_ButtonClicked;
			menuBeatAnnotationSelector.ButtonClicked += OnChangeAnnotationBeatMenuItemClicked;
			TemplatesPanel.SelectionChanged += templates_list_SelectionChanged;
			Nerves.FileAnalyzed += ImportFileAnalyzed;
			Nerves.NewFileLoading += OnNewFileLoading;
			SortTemplates();
		}

		/// <summary>
		/// On a background thread, removes the given beats and moves the beats of
		/// changedTemplatesCollection out of the template into per-annotation templates, then
		/// rebuilds the tiles. The tile worked on starts as the first selected one and is replaced
		/// by the tile whose template is the given template, if there is one.
		/// </summary>
		internal void RunRecalculation(SimpleBeatCollection removedBeats, List<Template> changedTemplatesCollection, Template template) {
			var sw = Stopwatch.StartNew();
			MainWindow.Instance.DecorationPleaseWait(true);
			var currTemplate = (ItemTemplateControl)TemplatesPanel.SelectedItems[0];
			foreach (ItemTemplateControl item in TemplatesPanel.Items) {
				if (item.template == template) {
					currTemplate = item;
					break;
				}
			}
			Trace.WriteLine(Resources2.StringTable.ubw(122618));
			Trace.WriteLine(string.Format(Resources2.StringTable.ubw(122668), currTemplate.TemplateNumber, currTemplate.template.TemplateAnnotation, currTemplate.BeatsNumber, Resources2.StringTable.ubw(69292), removedBeats.Count));
			// Copied to a local so the worker can raise it; it is written back to Nerves on this
			// thread only after the worker ends.
			var localReCalculateEventsFlag = Nerves.ReCalculateEventsFlag;
			var done = false;
			var trWorker = new Thread(new ThreadStart(delegate {
				Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
				try {
					if (removedBeats.Count > 0) {
						localReCalculateEventsFlag = true;
						// Keeps at least two beats in the global list. With ten beats and nine
						// removed, the first removed beat is spared so two remain; with all ten
						// removed, the first two are spared.
						if (GlobalBeatsList.Count - removedBeats.Count == 1) {
							removedBeats.RemoveAt(0);
						} else if (GlobalBeatsList.Count - removedBeats.Count == 0) {
							removedBeats.RemoveRange(0, 2);
						}
						currTemplate.template.RemoveAll(removedBeats);
						// BinarySearch finds a beat only if removedBeats is ordered the way
						// BeatStartComparer orders beats.
						GlobalBeatsList.RemoveAll(b => removedBeats.BinarySearch(b, new BeatStartComparer()) > -1);
						ALG.InitBeats(GlobalBeatsList);
					}

					// An emptied template is dropped from the list; this path does not set
					// templatesRemoved.
					if (currTemplate.template.BEATsList.Count < 1) {
						GlobalTemplatesList.Remove(currTemplate.template);
					}

					// Each changed collection with beats is detached from the current template.
					// Its beats go into a template whose TemplateId is -2 and whose annotation
					// matches. With several such templates the last one found is used; with none,
					// a new one is added and marked Edited.
					foreach (var m in changedTemplatesCollection) {
						if (m.BEATsList.Count > 0) {
							var ann = m.TemplateAnnotation;
							currTemplate.template.RemoveAll(m.BEATsList);
							if (currTemplate.template.BEATsList.Count < 1) {
								GlobalTemplatesList.Remove(currTemplate.template);
								templatesRemoved = true;
							}
							Template newTmlt = null;
							foreach (var n in GlobalTemplatesList) {
								if (n.TemplateId == -2) {
									if (n.TemplateAnnotation == ann) {
										newTmlt = n;
									}
								}
							}
							if (newTmlt == null) {
								newTmlt = new Template(ann, -2, TemplateStatus.Default);
								GlobalTemplatesList.Add(newTmlt);
								newTmlt.Status = TemplateStatus.Edited;
							}
							var updatedTemplateBeats = new List<Beat>();
							foreach (var beat in m.BEATsList) {
								// The beat is looked up in the global list by its refSample, so
								// the target template receives the global list's own beat object.
								newTmlt.AddBeat(GlobalBeatsList[GlobalBeatsList.IndexOf(beat.refSample)]);
								// Only beats annotated S are collected and handed to AFIBSplitter
								// after this loop.
								if (beat.annotation != Annotation.S) {
									continue;
								}
								updatedTemplateBeats.Add(beat);
							}
							new AFIBSplitter().Split(updatedTemplateBeats);
							localReCalculateEventsFlag = true;
						}
					}
					if (!templatesRemoved) {
						currTemplate.template.Status = TemplateStatus.Edited;
					}

				} catch (Exception ex) {
					// Only traced: an exception left on this thread would end the application.
					// The tiles are then rebuilt from the lists as they stand.
					Trace.WriteLine(Resources2.StringTable.ubw(137858) + ex.Message);
				} finally {
					// Set in finally so the pumping loop below always ends, even when the worker
					// fails.
					done = true;
				}
			}));
			trWorker.Start();
			// Invoking an empty callback at Background priority lets the dispatcher handle pending
			// input and rendering while the worker runs. The window keeps responding, yet this
			// method returns only after the worker is done.
			while (!done) {
				Dispatcher.Invoke(DispatcherPriority.Background, (DispatcherOperationCallback)delegate { return null; }, null);
			}

			// Init(false) rebuilds the tiles from the lists the worker changed, without the wait
			// display that DecorationPleaseWait already covered.
			Nerves.ReCalculateEventsFlag = localReCalculateEventsFlag;
			MainWindow.Instance.DecorationPleaseWait(false);
			Init(false);
			sw.Stop();
			Trace.WriteLine(Resources2.StringTable.ubw(122816) + sw.Elapsed.ToString());
		}

		/// <summary>
		/// Keeps SelectedTemplate on the selected tile's template; with no selection it keeps its
		/// last value.
		/// </summary>
		private void templates_list_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			if (TemplatesPanel.SelectedItem != null) {
				SelectedTemplate = (TemplatesPanel.SelectedItem as ItemTemplateControl).template;
			}
			ResetSingleTemplateCheckBoxes();
		}

		/// <summary>
		/// Sets CanMark and CanUnMark from the selection. For one selected tile they follow its
		/// status: an Edited tile can only be unmarked, any other only marked. For several tiles,
		/// unmarking is always offered and marking is offered unless every selected tile is Edited;
		/// three selected with two Edited leaves CanMark true.
		/// </summary>
		private void ResetSingleTemplateCheckBoxes() {
			if (TemplatesPanel.SelectedItems.Count <= 0) {
				return;
			}
			var editedItemsCount = 0;
			foreach (var item in TemplatesPanel.Items) {
				if (!(item is ItemTemplateControl)) {
					continue;
				}
				var currItem = item as ItemTemplateControl;
				if (!currItem.IsSelected) {
					continue;
				}
				if (currItem.Status != TemplateStatus.Edited) {
					continue;
				}
				editedItemsCount++;
			}
			var hasOneSelected = TemplatesPanel.SelectedItems.Count == 1;
			var singleEdited = hasOneSelected ? (TemplatesPanel.SelectedItems[0] as ItemTemplateControl).Status == TemplateStatus.Edited : false;
			var allChecked = TemplatesPanel.SelectedItems.Count == editedItemsCount;
			if (hasOneSelected) {
				CanMark = !singleEdited;
				CanUnMark = singleEdited;
			} else {
				CanMark = !allChecked;
				CanUnMark = true;
			}
		}

		/// <summary>
		/// Retypes the current beat of the first selected tile and closes the context menu if it is
		/// open.
		/// </summary>
		private void OnChangeAnnotationBeatMenuItemClicked(object sender, RoutedEventArgs e) {
			if (TemplatesPanel.SelectedItems.Count > 0) {
				var annotation = (e as AnnotationSelector.AnnotationSelectorEventArgs).Annotation;
				ChangeBeatAnnotation((ItemTemplateControl)TemplatesPanel.SelectedItems[0], annotation);
				if (contextMenu.IsOpen) {
					contextMenu.IsOpen = false;
				}
			}
		}

		/// <summary>
		/// Moves the current beat of templateItem to a template carrying the new annotation.
		/// CurrentBeatIndex is one-based, hence the minus one.
		/// </summary>
		private void ChangeBeatAnnotation(ItemTemplateControl templateItem, Annotation annotation) {
			MainWindow.Instance.Yield(100000L);
			if (templateItem == null || templateItem.template == null) {
				return;
			}
			if (templateItem.template.TemplateAnnotation == annotation) {
				return;
			}
			UndoManager.Instance.RecordSnapshot();
			if (templateItem.template.BEATsList.Count < 1) {
				return;
			}
			var currentBeat = templateItem.template.BEATsList[templateItem.CurrentBeatIndex - 1];
			var currSample = (int)templateItem.template.BEATsList[templateItem.CurrentBeatIndex - 1].refSample;
			// currSample is the neighbouring beat selected after the move. With five beats,
			// CurrentBeatIndex 5 gives the fourth beat and index 2 gives the third; with one beat
			// it stays the moved beat itself.
			if (templateItem.template.BEATsList.Count > 1) {
				var nextBeatIndex = templateItem.CurrentBeatIndex == templateItem.template.BeatsNumber ? templateItem.CurrentBeatIndex - 1 : templateItem.CurrentBeatIndex + 1;
				currSample = (int)templateItem.template.BEATsList[nextBeatIndex - 1].refSample;
			}
			templateItem.template.RemoveBeat(currentBeat);
			currentBeat.annotation = annotation;

			bool hasAnnotatedTemplates = false;
			// The beat joins the first template in the list whose TemplateId is -2 and whose
			// annotation matches. A new one is created and added only when none exists.
			foreach (Template newAnnTemplate in GlobalTemplatesList) {
				if (newAnnTemplate.TemplateId != -2) {
					continue;
				}
				if (newAnnTemplate.TemplateAnnotation != currentBeat.annotation) {
					continue;
				}
				hasAnnotatedTemplates = true;
				newAnnTemplate.AddBeat(currentBeat);
				break;
			}
			if (!hasAnnotatedTemplates) {
				var beatTableAnnotatedTemplate = new Template(currentBeat.annotation, -2, TemplateStatus.Default);
				beatTableAnnotatedTemplate.AddBeat(currentBeat);
				GlobalTemplatesList.Add(beatTableAnnotatedTemplate);
			}
			// DeleteTemplate works on the first selected tile, which is the tile both callers pass
			// here. It runs without its own snapshot, since one was recorded above, and keeps the
			// beats, because the moved beat is still in the global list. Its guards can leave the
			// empty template in place.
			if (templateItem.template.BEATsList.Count == 0) {
				DeleteTemplate(false, true);
			}
			Init(true);
			Nerves.ReCalculateEventsFlag = true;
			// Runs after Init because Init rebuilds every ItemTemplateControl; selecting before it would
			// act on discarded items.
			SelectItemBySample(currSample);
		}

		/// <summary>A new file leaves the editor for the tiles layout.</summary>
		private void OnNewFileLoading(object sender, EventArgs e) {
			ViewMode = ViewModes.Templates;
		}

		/// <summary>An analysed file's templates are shown as tiles, with every filter on.</summary>
		private void ImportFileAnalyzed(object sender, EventArgs e) {
			ViewMode = ViewModes.Templates;
			Init();
		}
		private void Annotation_Selector_ButtonClicked(object sender, RoutedEventArgs e) {
			var annotation = ((AnnotationSelector.AnnotationSelectorEventArgs)e).Annotation;
			SetAnnotation(annotation);
		}
		/// <summary>
		/// Sets the annotation of every selected tile under one undo snapshot. The selection is
		/// copied with ToList, so changes to SelectedItems during the loop do not affect it.
		/// </summary>
		private void SetAnnotation(Annotation annotation) {
			if (TemplatesPanel.SelectedItems.Count <= 0) {
				return;
			}
			UndoManager.Instance.RecordSnapshot();
			foreach (var templateItem in TemplatesPanel.SelectedItems.Cast<ItemTemplateControl>().ToList()) {
				templateItem.ItemAnnotation = annotation;
			}
			if (contextMenu.IsOpen) {
				contextMenu.IsOpen = false;
			}
		}
		/// <summary>
		/// Runs AFIBSplitter on the given beats through PleaseWaitShader, passing false as the
		/// wait-display flag, the same way Init uses that argument.
		/// </summary>
		private void UpdateTemplates(List<Beat> sveBeats) {
			void _action() {
				var split = new AFIBSplitter(); split.Split(sveBeats);
			}

			MainWindow.PleaseWaitShader.RunSynchronously(_action, false);
		}

		/// <summary>
		/// Collects the beats of every selected tile annotated S and splits them in one
		/// AFIBSplitter call. Tiles with other annotations add nothing; with no S tiles the
		/// splitter gets an empty list.
		/// </summary>
		private void BtnTempAnnotationTyper() {
			var action = new Action(delegate {

				var sveBeats = new List<Beat>();
				foreach (var item in TemplatesPanel.SelectedItems) {
					var templateItem = (ItemTemplateControl)item;
					if (templateItem.ItemAnnotation != Annotation.S) {
						continue;
					}
					sveBeats.AddRange(templateItem.template.BEATsList);
				}
				AFIBSplitter split = new AFIBSplitter();
				split.Split(sveBeats);
			});

			MainWindow.PleaseWaitShader.RunSynchronously(action, false);
		}

		/// <summary>
		/// Follows the sample reported through Nerves by selecting the tile that holds that beat.
		/// </summary>
		private void UpdatedEvents(object sender, EventArgs e) {
			var args = e as Nerves.ActualSampleEventArgs;
			SelectItemBySample(args.ActualSample);
		}
		// Selects ItemTemplateControl in listView by beat sample
		public void SelectItemBySample(int sampleToFind) {
			foreach (ItemTemplateControl tItem in TemplatesPanel.Items) {
				var idx = 1;
				foreach (var beat in tItem.template.BEATsList) {
					if (beat.refSample == sampleToFind) {
						TemplatesPanel.SelectedValue = tItem;
						TemplatesPanel.ScrollIntoView(tItem);
						tItem.CurrentBeatIndex = idx;
						return;
					}
					idx++;
				}
			}
		}
		/// <summary>
		/// The value is saved and written back because the rebuild creates new tiles, and their
		/// OneWayToSource bindings can push their own current sample into CurrentBeatRefSample.
		/// </summary>
		private void TemplatesViewerBeatDeleted(object sender, EventArgs e) {
			var c = CurrentBeatRefSample;
			Init(!this.IsVisible);
			CurrentBeatRefSample = c;
		}

		/// <summary>
		/// Init viewer
		/// </summary>
		public void Init() {
			SetFilterButtons(true);
			Init(!this.IsVisible);
		}
		/// <summary>
		///  Clear viewer content
		/// </summary>
		internal void Clear() {
			foreach (ItemTemplateControl item in TemplatesPanel.Items) {
				ClearAllControlersContent(item);
			}
			SelectedTemplate = null;
			TemplatesPanel.Items.Clear();
			TemplatesPanel.ItemsSource = null;
		}

		private void ClearAllControlersContent(ItemTemplateControl templateItem) {
			var currItem = templateItem;
			currItem.MouseWheel -= ListItemMouseWheel;
			currItem.PreviewMouseDown -= TemplateItem_MouseDown;
			currItem.template.AnnotattionChanged -= OnTemplateAnnotationChanged;
			BindingOperations.ClearAllBindings(currItem);
			currItem.Clear();
		}

		/// <summary>
		/// The Scale, Gain and CurrentBeatRefSample binding paths use the same string-table entries
		/// as the names registered for this viewer's properties. Each tile therefore follows the
		/// viewer's Scale and Gain and writes its current beat sample back.
		/// ClearAllControlersContent undoes these hooks.
		/// </summary>
		private void SetAllTemplateControlersAndBindings(ItemTemplateControl item) {
			Binding binding, sbinding, currentBeatBinding;
			item.MouseWheel += ListItemMouseWheel;
			sbinding = new Binding(Resources2.StringTable.ubw(1144));
			sbinding.Source = this;
			binding = new Binding(Resources2.StringTable.ubw(64292));
			binding.Source = this;
			currentBeatBinding = new Binding(Resources2.StringTable.ubw(98176));
			currentBeatBinding.Source = this;
			currentBeatBinding.Mode = BindingMode.OneWayToSource;
			item.SetBinding(ItemTemplateControl.GainProperty, binding);
			item.SetBinding(ItemTemplateControl.ScaleProperty, sbinding);
			item.SetBinding(ItemTemplateControl.CurrentBeatRefSampleProperty, currentBeatBinding);
			item.PreviewMouseDown += TemplateItem_MouseDown;
			item.template.AnnotattionChanged += OnTemplateAnnotationChanged;
		}

		private void Init(bool showWait = true) {
			MainWindow.PleaseWaitShader.RunSynchronously(LoadTemplates, showWait);
		}

		/// <summary>
		/// Rebuilds the tiles and keeps the selection where it can. The selected index and its beat
		/// index are read before Clear, then one tile is made per template with a one-based number
		/// and the filters are applied. The old index is restored unless templatesRemoved is set or
		/// the index is out of range.
		/// </summary>
		private void LoadTemplates() {
			Trace.WriteLine(Resources2.StringTable.ubw(123082) + Nerves.ReCalculateEventsFlag);
			var sw = Stopwatch.StartNew();
			var selectedBeatIdx = -1;
			var selectedTemplateIndex = -1;
			if (TemplatesPanel.SelectedItems != null && TemplatesPanel.SelectedItems.Count > 0) {
				selectedBeatIdx = (TemplatesPanel.SelectedItems[0] as ItemTemplateControl).CurrentBeatIndex;
				selectedTemplateIndex = TemplatesPanel.SelectedIndex;
			}
			Clear();
			foreach (var template in GlobalTemplatesList) {
				var item = new ItemTemplateControl(template.TemplateAnnotation, this, template, TemplatesPanel.Items.Count + 1);
				// Before the first layout the border height is 0, so tiles start 200 high until
				// TemplatesPanel_SizeChanged resizes them.
				item.Height = templatesBorder.ActualHeight > 0 && templatesBorder.ActualHeight != double.NaN ? templatesBorder.ActualHeight : 200;
				item.MouseWheel += ListItemMouseWheel;
				TemplatesPanel.Items.Add(item);
			}
			foreach (ItemTemplateControl item in TemplatesPanel.Items) {
				SetAllTemplateControlersAndBindings(item);
			}
			ApplyFilters();

			// The restored beat index is clamped between 1 and the beat count minus one: a saved
			// index 7 on a tile with five beats becomes 4.
			if (!templatesRemoved && selectedTemplateIndex != -1) {
				if (selectedTemplateIndex < TemplatesPanel.Items.Count) {
					TemplatesPanel.SelectedIndex = selectedTemplateIndex;
					((ItemTemplateControl)TemplatesPanel.Items[selectedTemplateIndex]).CurrentBeatIndex = Math.Max(1, Math.Min(selectedBeatIdx, ((ItemTemplateControl)TemplatesPanel.SelectedItems[0]).template.BEATsList.Count - 1));
				}
			}
			templatesRemoved = false;
			// With nothing selected, the first tile is selected at its first beat, so code that
			// reads SelectedItems[0] finds a tile.
			if (TemplatesPanel.SelectedItems.Count == 0 && TemplatesPanel.Items.Count > 0) {
				TemplatesPanel.SelectedItem = TemplatesPanel.Items[0];
				(TemplatesPanel.SelectedItems[0] as ItemTemplateControl).CurrentBeatIndex = 1;
			}

			TemplatesPanel_SizeChanged(null, null);
			Trace.WriteLine(Resources2.StringTable.ubw(123236) + sw.Elapsed.ToString());
		}

		/// <summary>
		/// Handles an annotation change raised by a template, and first re-splits the selected S
		/// tiles. A template with TemplateId -2 that now shares its annotation with another such
		/// template is merged into it, without an undo snapshot; the other template acts as master.
		/// The strips are then redrawn and the tiles sorted again.
		/// </summary>
		internal void OnTemplateAnnotationChanged(object sender, Template.AnnotattionChangedEventArgs e) {
			if (sender == null || e == null) {
				return;
			}
			BtnTempAnnotationTyper();
			var changedTemplate = sender as Template;
			if (changedTemplate.TemplateId == -2) {
				Template sameAnnotationTemplate = null;
				foreach (var template in GlobalTemplatesList) {
					if (template == changedTemplate) {
						continue;
					}
					if (template.TemplateId != -2) {
						continue;
					}
					if (template.TemplateAnnotation != changedTemplate.TemplateAnnotation) {
						continue;
					}
					sameAnnotationTemplate = template;
					break;
				}
				if (sameAnnotationTemplate != null) {
					ItemTemplateControl changedItem = null;
					ItemTemplateControl masterItem = null;
					foreach (ItemTemplateControl templateItem in TemplatesPanel.Items) {
						if (templateItem.template == changedTemplate) {
							changedItem = templateItem;
						}
						if (templateItem.template == sameAnnotationTemplate) {
							masterItem = templateItem;
						}
					}
					if (changedItem != null && masterItem != null) {
						MergeItems(masterItem, changedItem, false);
					}
				}
			}
			stripViewer.RenderStrips();
			SortTemplates();
		}

		/// <summary>
		/// A wheel turn selects the tile and steps its beat. A negative Delta moves one beat on and
		/// a positive one moves back, within the beat scrollbar's Minimum and Maximum. Handling the
		/// event keeps the list box from scrolling.
		/// </summary>
		private void ListItemMouseWheel(object sender, MouseWheelEventArgs e) {

			ItemTemplateControl templateItem = sender as ItemTemplateControl;
			if (templateItem.IsShowSuper) {
				templateItem.IsShowSuper = false;
			}
			TemplatesPanel.SelectedItem = templateItem;
			templateItem.IsSelected = true;
			templateItem.CurrentBeatIndex = (int)
				(e.Delta < 0 ?
				Math.Min(templateItem.beatScroll.Maximum, templateItem.beatScroll.Value + 1) 
				: Math.Max(templateItem.beatScroll.Minimum, templateItem.beatScroll.Value - 1));
			e.Handled = true;
		}

		/// <summary>
		/// Sizes every tile to fill the panel width. The nominal tile width is 150 pixels, and the
		/// leftover width is shared among the tiles of a row. For a 700-pixel panel, 700/150 gives
		/// 4 whole tiles and the remainder 100 adds 25 to each, so each tile is 174.33 wide.
		/// Heights follow the border's inner height. Only control sizes are read, so callers pass
		/// null arguments.
		/// </summary>
		private void TemplatesPanel_SizeChanged(object sender, SizeChangedEventArgs e) {
			if (TemplatesPanel.ActualWidth == double.NaN || !(TemplatesPanel.ActualWidth > 0)) {
				return;
			}
			if (templatesBorder.ActualHeight == double.NaN || !(templatesBorder.ActualHeight > 0)) {
				return;
			}
			int itemsNumberPerRow = 150;
			var panelWidth = TemplatesPanel.ActualWidth;
			var lastItemsInRow = panelWidth / itemsNumberPerRow;
			// A panel narrower than one tile keeps the tiles' last size.
			if (lastItemsInRow < 1) {
				return;
			}
			var itemWidth = itemsNumberPerRow + (panelWidth % itemsNumberPerRow) / (int)lastItemsInRow - 0.67;
			double templatesBorderHeight;
			if (templatesBorder.ActualHeight > 0 && templatesBorder.ActualHeight != double.NaN) {
				templatesBorderHeight = templatesBorder.ActualHeight - (templatesBorder.BorderThickness.Top + templatesBorder.BorderThickness.Bottom);
			} else {
				templatesBorderHeight = 0;
			}
			foreach (ItemTemplateControl templateItem in TemplatesPanel.Items) {
				templateItem.Height = templatesBorderHeight;
				templateItem.Width = itemWidth;
			}
		}
		/// <summary>
		/// Copies the clicked tile's current beat sample to the viewer, but only for a tile the
		/// panel holds.
		/// </summary>
		private void TemplateItem_MouseDown(object sender, MouseButtonEventArgs e) {
			foreach (var item in TemplatesPanel.Items) {
				if ((ItemTemplateControl)item != (ItemTemplateControl)sender) {
					continue;
				}
				CurrentBeatRefSample = (int)(sender as ItemTemplateControl).CurrentBeatRefSample;
			}
		}

		/// <summary>
		/// The sort description is added to the panel's item collection, so it stays in force for
		/// tiles added later.
		/// </summary>
		private void SortTemplates() {
			if (TemplatesPanel.Items == null) {
				return;
			}
			TemplatesPanel.Items.SortDescriptions.Add(new SortDescription(Resources2.StringTable.ubw(121242), ListSortDirection.Ascending));
			if (TemplatesPanel.SelectedItem != null) {
				TemplatesPanel.ScrollIntoView(TemplatesPanel.SelectedItem);
			}
		}

		/// <summary>
		/// When all annotation buttons are on, the All button turns them off; otherwise it turns
		/// them on. Any click then reapplies the filter and resets tile heights.
		/// </summary>
		public void FilterButton_Click(object sender, RoutedEventArgs e) {
			if (sender != null) {
				if (sender == btnAll) {
					SetFilterButtons(!AreAllAnnotationButtonsChecked());
				}
			}
			ApplyFilters();
			foreach (ItemTemplateControl item in TemplatesPanel.Items) {
				item.Height = templatesBorder.ActualHeight;
			}
		}
		internal void SetFilterButtons(bool state) {
			btnF.IsChecked = btnV.IsChecked = btnSv.IsChecked = btnN.IsChecked = btnQ.IsChecked = btnR.IsChecked = btnP.IsChecked = state;
		}
		private bool AreAllAnnotationButtonsChecked() {
			return btnF.IsChecked.Value
				&& btnN.IsChecked.Value
				&& btnQ.IsChecked.Value
				&& btnR.IsChecked.Value
				&& btnSv.IsChecked.Value
				&& btnV.IsChecked.Value
				&& btnP.IsChecked.Value;
		}
		/// <summary>
		/// Applies the annotation filter to the templates list
		/// </summary>
		internal void ApplyFilters() {
			// Setting Filter makes the item collection show only tiles whose annotation button is
			// on.
			TemplatesPanel.Items.Filter = Filter;
			foreach (Annotation annotation in Enum.GetValues(typeof(Annotation))) {
				TemplatesPanel.Items.Filter(annotation);
			}
			TemplatesPanel_SizeChanged(null, null);
		}
		/// <summary>
		/// Filter templates by annotation according 
		/// To Checked button's state
		/// </summary>

		private bool Filter(object a) {
			// Accepts either a tile, whose ItemAnnotation is used, or an Annotation value.
			// Annotations without a button are always shown.
			Annotation ann = a is ItemTemplateControl ? ((ItemTemplateControl)a).ItemAnnotation : (Annotation)a;

			switch (ann) {
				case Annotation.N:
					return btnN.IsChecked.Value;
				case Annotation.Q:
					return btnQ.IsChecked.Value;
				case Annotation.R:
					return btnR.IsChecked.Value;
				case Annotation.S:
					return btnSv.IsChecked.Value;
				case Annotation.V:
					return btnV.IsChecked.Value;
				case Annotation.F:
					return btnF.IsChecked.Value;
				case Annotation.P:
					return btnP.IsChecked.Value;
				default:
					return true;
			}
		}

		private void EditTemplateMenuItem_Click(object sender, RoutedEventArgs e) {
			OpenTemplateEditor();
		}
		/// <summary>
		/// Opens the editor on the given template.
		/// </summary>
		public void OpenEditor(Template template) {
			SelectedTemplate = template;
			OpenTemplateEditor();
		}

		/// <summary>
		/// Rebuilds the tiles from GlobalTemplatesList.
		/// </summary>
		public void RefreshView() {
			Init(false);
		}

		/// <summary>
		/// Turns every annotation filter button on again, so every tile can be shown.
		/// </summary>
		public void CancelFilter(bool applyNow) {
			SetFilterButtons(true);
			if (applyNow) {
				ApplyFilters();
			}
		}

		/// <summary>
		/// ViewMode is set first so CoerceViewMode frees row 1 and hides the tiles. The editor is
		/// then added as a further child of mainGrid in row 1, where switching back to Templates
		/// removes it.
		/// </summary>
		internal void OpenTemplateEditor() {
			ViewMode = ViewModes.Editor;
			var editorControl = new TemplatesEditorControl(this);
			editorControl.CurrentTemplate = this.SelectedTemplate;
			Grid.SetRow(editorControl, 1);
			mainGrid.Children.Add(editorControl);
		}

		/// <summary>
		/// Marks each selected Default tile as Edited. The undo snapshot is recorded once, before
		/// the first change; when no tile changes, nothing is recorded or flagged as modified.
		/// </summary>
		private void OnAddMarkMenuItem(object sender, RoutedEventArgs e) {
			if (TemplatesPanel.SelectedItems.Count <= 0) {
				return;
			}
			var isMarked = false;
			foreach (var item in TemplatesPanel.Items) {
				if (!(item is ItemTemplateControl)) {
					continue;
				}
				var templateListItem = item as ItemTemplateControl;
				if (!templateListItem.IsSelected) {
					continue;
				}
				if (templateListItem.Status != TemplateStatus.Default) {
					continue;
				}
				if (!isMarked) {
					UndoManager.Instance.RecordSnapshot();
				}
				templateListItem.Status = TemplateStatus.Edited;
				isMarked = true;
			}
			if (isMarked) {
				Nerves.IsModified = true;
				ResetSingleTemplateCheckBoxes();
			}
		}

		/// <summary>
		/// The reverse of OnAddMarkMenuItem: selected Edited tiles go back to Default under one
		/// snapshot.
		/// </summary>
		private void OnRemoveMarkMenuItem(object sender, RoutedEventArgs e) {
			if (TemplatesPanel.SelectedItems.Count <= 0) {
				return;
			}
			var isUnmarked = false;
			foreach (var item in TemplatesPanel.Items) {
				if (!(item is ItemTemplateControl)) {
					continue;
				}
				var templateListItem = item as ItemTemplateControl;
				if (!templateListItem.IsSelected) {
					continue;
				}
				if (templateListItem.Status != TemplateStatus.Edited) {
					continue;
				}
				if (!isUnmarked) {
					UndoManager.Instance.RecordSnapshot();
				}
				templateListItem.Status = TemplateStatus.Default;
				isUnmarked = true;
			}
			if (isUnmarked) {
				Nerves.IsModified = true;
				ResetSingleTemplateCheckBoxes();
			}
		}

		/// <summary>
		/// Enables the menu items for the current selection. With nothing selected the menu is
		/// closed and the event handled.
		/// </summary>
		private void contextMenu_Opened(object sender, ContextMenuEventArgs e) {
			if (TemplatesPanel.SelectedItems.Count == 0) {
				TemplatesPanel.ContextMenu.IsOpen = false;
				e.Handled = true;
				return;
			}
			singleMenuItem.IsEnabled = false;
			foreach (ItemTemplateControl item in TemplatesPanel.Items) {
				if (item.IsSelected && item.IsShowSuper) {
					singleMenuItem.IsEnabled = true;
					break;
				}
			}
			superMenuItem.IsEnabled = true;
			changeAnnotationMenuItem.IsEnabled = true;
			deleteBeatMenuItem.IsEnabled = true;
			deleteTemplateMenuItem.IsEnabled = true;

			bool isWorking = false;
			// Merging is offered for two or more selected tiles, but not while any selected tile
			// showing its super view has a busy worker.
			foreach (ItemTemplateControl msItem in TemplatesPanel.Items) {
				if (msItem.IsSelected && msItem.IsShowSuper) {
					isWorking |= msItem._worker.IsBusy;
				}
			}
			mergeMenuItem.IsEnabled = TemplatesPanel.SelectedItems.Count > 1 && !isWorking;

			// Delete template follows the guards of DeleteTemplate: at least two templates, at
			// least three beats, and at least two beats left outside the first selected template.
			// With ten beats, a template of eight can be deleted but one of nine cannot.
			if (GlobalTemplatesList.Count >= 2 && GlobalBeatsList.Count >= 3
				&& GlobalBeatsList.Count - (TemplatesPanel.SelectedItems[0] as ItemTemplateControl).template.BEATsList.Count >= 2) {
				deleteTemplateMenuItem.IsEnabled = true;
			} else {
				deleteTemplateMenuItem.IsEnabled = false;
			}
			deleteBeatMenuItem.IsEnabled = GlobalTemplatesList.Count >= 3 || GlobalBeatsList.Count >= 3;
			selectAllMenuItem.IsEnabled = !(TemplatesPanel.Items.Count == 0);
			addMarkMenuItem.IsEnabled = CanMark;
			removeMarkMenuItem.IsEnabled = CanUnMark;
			// Of the assignments to deleteBeatMenuItem, this last one decides its state: off while
			// IsOverlayAllBeatsChecked is true or when the file has two beats or fewer.
			deleteBeatMenuItem.IsEnabled = IsDeleteBeatMenuItemShallBeEnabled;
			changeBeatAnnotationMenuItem.IsEnabled = !IsOverlayAllBeatsChecked;
		}
		private bool IsDeleteBeatMenuItemShallBeEnabled {
			get {
				return !IsOverlayAllBeatsChecked && GlobalBeatsList.Count > 2;
			}
		}
		/// <summary>
		/// Reads the mode check box of the first selected tile, so it needs a selection.
		/// </summary>
		private bool IsOverlayAllBeatsChecked { get { return ((ItemTemplateControl)TemplatesPanel.SelectedItems[0]).modeCheck.IsChecked.Value; } }
		/// <summary>
		/// Keyboard commands for the tiles, active only while focus is in the panel or its button
		/// bar. Auto-repeat presses are swallowed so a held key acts once. Ctrl+M merges, Space
		/// marks or toggles, Shift+Delete deletes the template and Delete deletes the current beat.
		/// Shift plus an annotation letter retypes the selected templates, and a key whose name
		/// parses as an Annotation retypes the current beat.
		/// </summary>
		protected override void OnPreviewKeyDown(KeyEventArgs e) {
			if (e.IsRepeat) {
				e.Handled = true;
				return;
			}
			if (!TemplatesPanel.IsKeyboardFocusWithin && !templateViewerButtonsDockPanel.IsKeyboardFocusWithin) {
				return;
			}
			if (e.Key == Key.M && Keyboard.Modifiers == ModifierKeys.Control) {
				MenuMergeItem_Click();
			}
			if (e.Key == Key.Space) {
				// With several tiles selected, Space only marks Default tiles as Edited; with one
				// tile it toggles between Edited and Default.
				if (TemplatesPanel.SelectedItems.Count > 1) {
					var isTypedIn = false;
					foreach (var item in TemplatesPanel.Items) {
						if (!(item is ItemTemplateControl)) {
							continue;
						}
						var template = item as ItemTemplateControl;
						if (!template.IsSelected) {
							continue;
						}
						if (template.Status != TemplateStatus.Default) {
							continue;
						}
						if (!isTypedIn) {
							UndoManager.Instance.RecordSnapshot();
						}
						template.Status = TemplateStatus.Edited;
						isTypedIn = true;
					}
					if (isTypedIn) {
						Nerves.IsModified = true;
						ResetSingleTemplateCheckBoxes();
					}
				} else if (TemplatesPanel.SelectedItems.Count > 0 && TemplatesPanel.SelectedItems[0] is ItemTemplateControl) {
					// One snapshot is recorded even though a single tile only flips its status.
					UndoManager.Instance.RecordSnapshot();
					(TemplatesPanel.SelectedItems[0] as ItemTemplateControl).Status = (((TemplatesPanel.SelectedItems[0] as ItemTemplateControl).Status == TemplateStatus.Edited) ? TemplateStatus.Default : TemplateStatus.Edited);
					Nerves.IsModified = true;
					ResetSingleTemplateCheckBoxes();
				}
				e.Handled = true;
				base.OnPreviewKeyDown(e);
				return;
			}
			if (e.Key == Key.Delete && Keyboard.Modifiers == ModifierKeys.Shift) {
				DeleteTemplate(true, false);
				e.Handled = true;
				return;
			}
			// Plain Delete removes the current beat. While IsOverlayAllBeatsChecked is true the
			// key is consumed and ignored, and when deleting is not allowed the key passes on.
			if (e.Key == Key.Delete) {
				if (TemplatesPanel.SelectedItems.Count <= 0) {
					return;
				}
				var overlayAllIsChecked = ((ItemTemplateControl)TemplatesPanel.SelectedItems[0]).modeCheck.IsChecked;
				if (overlayAllIsChecked.Value) {
					e.Handled = true;
					return;
				}
				if (!IsDeleteBeatMenuItemShallBeEnabled) {
					return;
				}
				e.Handled = true;
				DeleteBeatButton_Click();
				Delay.Yield(100000L);
				return;
			}
			Annotation ann;
			var isAnnotationKey = e.Key == Key.N || e.Key == Key.R || e.Key == Key.F || e.Key == Key.V
				|| e.Key == Key.S || e.Key == Key.P || e.Key == Key.Q;
			if (isAnnotationKey && Keyboard.Modifiers == ModifierKeys.Shift) {
				e.Handled = true;
				if (!Enum.TryParse(e.Key.ToString(), out ann)) {
					e.Handled = false;
					return;
				}
				SetAnnotation(ann);
				return;
			}
			// Keys whose names do not parse as an Annotation are left unhandled. A parsed key is
			// consumed even when nothing is selected or the tile's mode check box is on.
			e.Handled = true;
			if (!Enum.TryParse(e.Key.ToString(), out ann)) {
				e.Handled = false;
				return;
			}
			if (TemplatesPanel.SelectedItems.Count <= 0) {
				return;
			}
			if (((ItemTemplateControl)TemplatesPanel.SelectedItems[0]).modeCheck.IsChecked.Value) {
				return;
			}
			ChangeBeatAnnotation((ItemTemplateControl)TemplatesPanel.SelectedItems[0], ann);
		}
		/// <summary>
		/// Selects all items in TemplatesPanel
		/// </summary>
		private void CheckAllTemplatesCheckedStateButton_Click(object sender, RoutedEventArgs e) {
			if (TemplatesPanel.Items.Count > 0) {
				TemplatesPanel.SelectAll();
			}
		}

		private void OnSelectSuperMenuItem(object sender, RoutedEventArgs e) {
			foreach (ItemTemplateControl item in TemplatesPanel.Items) {
				if (!item.IsSelected) {
					continue;
				}
				item.IsShowSuper = true;
			}
		}
		private void OnSelectSingleMenuItem(object sender, RoutedEventArgs e) {
			foreach (ItemTemplateControl item in TemplatesPanel.Items) {
				if (!item.IsSelected) {
					continue;
				}
				item.IsShowSuper = false;
			}
		}

		private void OnMergeMenuItem(object sender, RoutedEventArgs e) {
			MenuMergeItem_Click();
		}
		/// <summary>
		/// Merges all selected tiles into the tile at SelectedIndex, first merging the others in
		/// pairs. MergeItems leaves its new tile as the only selected item, and that tile takes the
		/// place of the pair. With master M and others A, B and C, A and B give AB, AB and C give
		/// ABC, and M is merged with ABC last. One undo snapshot covers every step.
		/// </summary>
		private void MenuMergeItem_Click() {
			if (TemplatesPanel.SelectedItems.Count > 1) {
				UndoManager.Instance.RecordSnapshot();
				var masterItem = TemplatesPanel.Items[TemplatesPanel.SelectedIndex] as ItemTemplateControl;
				var slaveItems = new List<ItemTemplateControl>();
				foreach (ItemTemplateControl item in TemplatesPanel.Items) {
					if (!item.IsSelected) {
						continue;
					}
					if (item == masterItem) {
						continue;
					}
					slaveItems.Add(item);
				}
				while (slaveItems.Count > 1) {
					MergeItems(slaveItems[0], slaveItems[1], false);
					slaveItems.RemoveAt(1);
					slaveItems.RemoveAt(0);
					slaveItems.Insert(0, TemplatesPanel.SelectedItem as ItemTemplateControl);
				}
				MergeItems(masterItem, slaveItems[0], false);
			}
			// Afterwards the selected tile shows its first beat, and the first tile is selected if
			// nothing is.
			if (TemplatesPanel.Items.Count > 0) {
				if (TemplatesPanel.SelectedItem == null) {
					TemplatesPanel.SelectedItem = TemplatesPanel.Items[0];
				}
				(TemplatesPanel.SelectedItems[0] as ItemTemplateControl).CurrentBeatIndex = 1;
			}
		}
		/// <summary>
		/// Replaces two tiles with one tile holding a new template built from both. The new
		/// template keeps the master's annotation and TemplateId and is Edited only when both
		/// inputs were Edited. It goes into the global list and the panel at the master's position
		/// and takes the master's number.
		/// </summary>
		public void MergeItems(ItemTemplateControl masterItem, ItemTemplateControl slaveItem, bool undoable) {
			var masterIndex = TemplatesPanel.Items.IndexOf(masterItem);
			// Both tiles are removed before the insert, so a slave in front of the master shifts
			// it back by one: a master at 5 and a slave at 2 insert at 4.
			if (masterIndex > TemplatesPanel.Items.IndexOf(slaveItem)) {
				masterIndex--;
			}
			var status = masterItem.Status == TemplateStatus.Edited && slaveItem.Status == TemplateStatus.Edited
				? TemplateStatus.Edited : TemplateStatus.Default;
			var templ = new Template(masterItem.ItemAnnotation, masterItem.template.TemplateId, status);
			masterItem.IsShowSuper = false;
			slaveItem.IsShowSuper = false;
			if (undoable) {
				UndoManager.Instance.RecordSnapshot();
			}
			// Differing annotations require event recalculation, and if the master is S the
			// slave's beats are split with AFIBSplitter.
			if (masterItem.template.TemplateAnnotation != slaveItem.template.TemplateAnnotation) {
				Nerves.ReCalculateEventsFlag = true;
				if (masterItem.template.TemplateAnnotation == Annotation.S) {
					UpdateTemplates(slaveItem.template.BEATsList);
				}
			}
			templ.MergeWith(masterItem.template);
			templ.MergeWith(slaveItem.template);
			GlobalTemplatesList.Remove(masterItem.template);
			GlobalTemplatesList.Remove(slaveItem.template);

			ClearAllControlersContent(masterItem);
			ClearAllControlersContent(slaveItem);
			TemplatesPanel.Items.Remove(masterItem);
			TemplatesPanel.Items.Remove(slaveItem);
			GlobalTemplatesList.InsertObserve(masterIndex, templ);

			var item = new ItemTemplateControl(templ.TemplateAnnotation, this, templ, masterItem.TemplateNumber);
			item.Height = templatesBorder.ActualHeight > 0 && templatesBorder.ActualHeight != double.NaN ? templatesBorder.ActualHeight : 200;
			TemplatesPanel.Items.Insert(masterIndex, item);
			SetAllTemplateControlersAndBindings(item);
			// The new tile becomes the only selected one, which MenuMergeItem_Click relies on.
			TemplatesPanel.UnselectAll();
			item.IsSelected = true;
			if (TemplatesPanel.Items.Count > 0) {
				if (TemplatesPanel.SelectedItem == null) {
					TemplatesPanel.SelectedItem = TemplatesPanel.Items[0];
				}
				((ItemTemplateControl)TemplatesPanel.SelectedItems[0]).CurrentBeatIndex = 1;
				TemplatesPanel_SizeChanged(null, null);
			}
		}

		private void OnDeleteTemplateMenuItem(object sender, RoutedEventArgs e) {
			DeleteTemplate(true, false);
		}
		/// <summary>
		/// Deletes the first selected template. It refuses when only one template exists or when
		/// fewer than two beats would remain in the file: with ten beats, a template of nine is
		/// kept. With keepBeats false the template's beats also leave the global list.
		/// </summary>
		private void DeleteTemplate(bool undoable = true, bool keepBeats = false) {
			if (TemplatesPanel.SelectedItems.Count <= 0) {
				return;
			}
			if (GlobalBeatsList.Count - ((ItemTemplateControl)TemplatesPanel.SelectedItems[0]).template.BEATsList.Count <= 1) {
				return;
			}
			if (GlobalTemplatesList.Count <= 1) {
				return;
			}
			if (undoable) {
				UndoManager.Instance.RecordSnapshot();
			}
			if (!keepBeats) {
				var templateBeats = ((ItemTemplateControl)TemplatesPanel.SelectedItems[0]).template.BEATsList;
				// BinarySearch finds beats only if the template's beat list is ordered the way
				// BeatStartComparer orders them.
				GlobalBeatsList.RemoveAll(b => templateBeats.BinarySearch(b, new BeatStartComparer()) > -1);
				ALG.InitBeats(GlobalBeatsList);
			}
			GlobalTemplatesList.Remove(((ItemTemplateControl)TemplatesPanel.SelectedItems[0]).template);
			// Set before Init so the rebuild does not restore the old selected index;
			// FilterButton_Click then reapplies filters and tile heights.
			templatesRemoved = true;
			Init(false);
			FilterButton_Click(null, null);
			Nerves.ReCalculateEventsFlag = true;
		}

		private void OnDeleteBeatMenuItem(object sender, RoutedEventArgs e) {
			DeleteBeatButton_Click();
		}
		/// <summary>
		/// Deletes the beat at the selected tile's CurrentBeatIndex from its template and from the
		/// global list. With a single template of fewer than three beats nothing is done.
		/// </summary>
		private void DeleteBeatButton_Click() {
			if (TemplatesPanel.SelectedItems.Count <= 0) {
				return;
			}
			var _selectedItem = (ItemTemplateControl)TemplatesPanel.SelectedItems[0];
			Trace.WriteLine(Resources2.StringTable.ubw(122910) + _selectedItem.CurrentBeatRefSample);
			var beat = _selectedItem.template.BEATsList[_selectedItem.CurrentBeatIndex - 1];
			int currBeatIdx = _selectedItem.CurrentBeatIndex;
			if (GlobalTemplatesList.Count == 1 && _selectedItem.template.BEATsList.Count < 3) {
				return;
			}
			UndoManager.Instance.RecordSnapshot();
			_selectedItem.template.RemoveBeat(beat);
			GlobalBeatsList.DeleteBeat(beat);
			Nerves.ReCalculateEventsFlag = true;
			var selectedTemplateIndex = TemplatesPanel.SelectedIndex;
			// An emptied template is removed and the tiles rebuilt; otherwise the tile is patched
			// in place.
			if (_selectedItem.template.BEATsList.Count <= 0) {
				GlobalTemplatesList.Remove(_selectedItem.template);
				Init(false);
				return;
			}
			// The beat count and scrollbar Maximum are refreshed, and the index is kept unless it
			// now passes the end: deleting beat 5 of 5 leaves index 4.
			TemplatesPanel.SelectedIndex = selectedTemplateIndex;
			_selectedItem.BeatsNumber = _selectedItem.template.BEATsList.Count;
			_selectedItem.beatScroll.Maximum = _selectedItem.template.BEATsList.Count;
			_selectedItem.CurrentBeatIndex = currBeatIdx > _selectedItem.template.BEATsList.Count ? _selectedItem.template.BEATsList.Count : currBeatIdx;
		}

		private void OnButtonsPanelPreviewMouseDown(object sender, MouseButtonEventArgs e) {
			FocusTemplatesPanel(TemplatesPanel);
		}
		/// <summary>
		/// Making the list box focusable and focusing it puts keyboard focus inside TemplatesPanel,
		/// which OnPreviewKeyDown requires before acting.
		/// </summary>
		private void FocusTemplatesPanel(ListBox listBox) {
			listBox.Focusable = true;
			listBox.Focus();
		}
		private void OnTemplatesBorderMouseDown(object sender, MouseButtonEventArgs e) {
			FocusTemplatesPanel(TemplatesPanel);
		}
	}
}
