using System;
using System.Windows;
using System.Windows.Markup;
namespace VALLEVEX.Viewers.StripViewer {
    /// <summary>
    /// StripViewer
    /// </summary>
    public partial class StripViewer : System.Windows.Controls.UserControl, 
System.Windows.Markup.IComponentConnector, System.Windows.Markup.IStyleConnector {

        internal StripViewer root;
        
        internal System.Windows.Controls.DockPanel stripViewerDockPanel;
        
        internal System.Windows.Controls.Grid topToolBarGrid;
        
        internal System.Windows.Controls.CheckBox filtersCheckBox;
        
        internal VALLEVEX.Controls.ScanControl scanControl;
        
        internal System.Windows.Controls.Primitives.ToggleButton ButtonShowCaliper;
        
        internal System.Windows.Controls.ComboBox chnnelsCombo;
        
        internal System.Windows.Controls.Slider scaleSlider;
        
        internal System.Windows.Controls.Slider gainSlider;
        
        internal System.Windows.Controls.ComboBox printCombo;
        
        internal VALLEVEX.Controls.TimePicker TimePicker;
        
        internal System.Windows.Controls.Border rrBorder;
        
        internal System.Windows.Controls.Canvas rrCanvas;
        
        internal System.Windows.Controls.Primitives.ScrollBar timeSlider;
        
        internal System.Windows.Controls.Border marchBorder;
        
        internal System.Windows.Controls.Canvas marchCanvas;
        
        internal System.Windows.Controls.TextBlock marchText;
        
        internal System.Windows.Controls.Border gainBorder;
        
        internal System.Windows.Controls.Canvas gainCanvas;
        
        internal System.Windows.Controls.Border canvasBorder;
        
        internal System.Windows.Controls.Canvas stripCanvas;
        
        internal System.Windows.Controls.ContextMenu stripCanvasContextMenu;
        
        internal System.Windows.Controls.MenuItem deleteBeatMenuItem;
        
        internal System.Windows.Controls.MenuItem addBeatMenuItem;
        
        internal VALLEVEX.Controls.AnnotationSelector.AnnotationSelector addAnnotationSelector;
        
        internal System.Windows.Controls.MenuItem changeAnnotationMenuItem;
        
        internal VALLEVEX.Controls.AnnotationSelector.AnnotationSelector changeAnnotationSelector;
        
        internal System.Windows.Controls.Separator templatesMenuSeparator;
        
        internal System.Windows.Controls.MenuItem showInTemplateMenuItem;
        
        internal VALLEVEX.Viewers.StripViewer.Controls.Caliper caliper;
        
        internal System.Windows.Controls.MenuItem caliperContextMenuDelete;
        
        internal System.Windows.Controls.MenuItem changeRangeAnnotationMenuItem;
        
        internal VALLEVEX.Controls.AnnotationSelector.AnnotationSelector changeRangeAnnotationSelector;
        
        internal System.Windows.Controls.Separator sepCaliperSetMaxMin;
        
        internal System.Windows.Controls.MenuItem setMaximuHRMenuItem;
        
        internal System.Windows.Controls.MenuItem setMinimumHRMenuItem;
        
        internal System.Windows.Controls.Separator addUserSeparator;
        
        internal System.Windows.Controls.MenuItem addUserEventMenuItem;
        
        internal System.Windows.Controls.Separator addNoisySeparatorItem;
        
        internal System.Windows.Controls.MenuItem addNoisyMenuItem;
        
        private bool contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (contentLoaded) {
                return;
            }
            contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/VALLEVEX;component/src/vallevex/viewers/stripviewer/stripviewer.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId) {
            case 1:
            this.root = ((StripViewer)(target));
            return;
            case 2:
            this.stripViewerDockPanel = ((System.Windows.Controls.DockPanel)(target));
            return;
            case 3:
            ((System.Windows.Controls.Border)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.OnDockPanelMouseDown);
            return;
            case 4:
            this.topToolBarGrid = ((System.Windows.Controls.Grid)(target));
            return;
            case 5:
            this.filtersCheckBox = ((System.Windows.Controls.CheckBox)(target));
            return;
            case 6:
            this.scanControl = ((VALLEVEX.Controls.ScanControl)(target));
            return;
            case 7:
            this.ButtonShowCaliper = ((System.Windows.Controls.Primitives.ToggleButton)(target));
            this.ButtonShowCaliper.Click += new System.Windows.RoutedEventHandler(this.ToggleCaliperVisible);
            return;
            case 8:
            ((System.Windows.Controls.Primitives.ToggleButton)(target)).Click += new System.Windows.RoutedEventHandler(this.ToggleRRVisibility);
            return;
            case 9:
            this.chnnelsCombo = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 10:
            this.scaleSlider = ((System.Windows.Controls.Slider)(target));
            return;
            case 11:
            this.gainSlider = ((System.Windows.Controls.Slider)(target));
            return;
            case 12:
            this.printCombo = ((System.Windows.Controls.ComboBox)(target));
            return;
            case 14:
            this.TimePicker = ((VALLEVEX.Controls.TimePicker)(target));
            return;
            case 15:
            ((System.Windows.Controls.DockPanel)(target)).MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.HandleCanvasMouseDown);
            ((System.Windows.Controls.DockPanel)(target)).KeyDown += new System.Windows.Input.KeyEventHandler(this.HandleKeyDown);
            return;
            case 16:
            this.rrBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 17:
            this.rrCanvas = ((System.Windows.Controls.Canvas)(target));
            return;
            case 18:
            this.timeSlider = ((System.Windows.Controls.Primitives.ScrollBar)(target));
            this.timeSlider.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.OnDockPanelMouseUp);
            return;
            case 19:
            this.marchBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 20:
            this.marchCanvas = ((System.Windows.Controls.Canvas)(target));
            return;
            case 21:
            this.marchText = ((System.Windows.Controls.TextBlock)(target));
            return;
            case 22:
            this.gainBorder = ((System.Windows.Controls.Border)(target));
            return;
            case 23:
            this.gainCanvas = ((System.Windows.Controls.Canvas)(target));
            return;
            case 24:
            this.canvasBorder = ((System.Windows.Controls.Border)(target));
            this.canvasBorder.KeyDown += new System.Windows.Input.KeyEventHandler(this.HandleZoomKey);
            return;
            case 25:
            this.stripCanvas = ((System.Windows.Controls.Canvas)(target));
            this.stripCanvas.SizeChanged += new System.Windows.SizeChangedEventHandler(this.HandleSizeChanged);
            this.stripCanvas.MouseWheel += new System.Windows.Input.MouseWheelEventHandler(this.HandleMouseWheel);
            this.stripCanvas.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.HandleSeekMouseDown);
            this.stripCanvas.MouseMove += new System.Windows.Input.MouseEventHandler(this.OnStripMouseMove);
            this.stripCanvas.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.HandleMouseUp);
            this.stripCanvas.PreviewMouseRightButtonUp += new System.Windows.Input.MouseButtonEventHandler(this.OnStripMouseDown);
            this.stripCanvas.MouseRightButtonDown += new System.Windows.Input.MouseButtonEventHandler(this.BeginCaliperDrag);
            return;
            case 26:
            this.stripCanvasContextMenu = ((System.Windows.Controls.ContextMenu)(target));
            return;
            case 27:
            this.deleteBeatMenuItem = ((System.Windows.Controls.MenuItem)(target));
            this.deleteBeatMenuItem.Click += new System.Windows.RoutedEventHandler(this.OnDeleteBeatClicked);
            return;
            case 28:
            this.addBeatMenuItem = ((System.Windows.Controls.MenuItem)(target));
            this.addBeatMenuItem.Click += new System.Windows.RoutedEventHandler(this.AddAnnotatedBeat);
            return;
            case 29:
            this.addAnnotationSelector = ((VALLEVEX.Controls.AnnotationSelector.AnnotationSelector)(target));
            return;
            case 30:
            this.changeAnnotationMenuItem = ((System.Windows.Controls.MenuItem)(target));
            this.changeAnnotationMenuItem.Click += new System.Windows.RoutedEventHandler(this.OnAnnotationSelectorChanged);
            return;
            case 31:
            this.changeAnnotationSelector = ((VALLEVEX.Controls.AnnotationSelector.AnnotationSelector)(target));
            return;
            case 32:
            this.templatesMenuSeparator = ((System.Windows.Controls.Separator)(target));
            return;
            case 33:
            this.showInTemplateMenuItem = ((System.Windows.Controls.MenuItem)(target));
            this.showInTemplateMenuItem.Click += new System.Windows.RoutedEventHandler(this.OnStripCanvasClicked);
            return;
            case 34:
            this.caliper = ((VALLEVEX.Viewers.StripViewer.Controls.Caliper)(target));
            return;
            case 35:
            this.caliperContextMenuDelete = ((System.Windows.Controls.MenuItem)(target));
            this.caliperContextMenuDelete.Click += new System.Windows.RoutedEventHandler(this.OnCaliperDeleteClicked);
            return;
            case 36:
            this.changeRangeAnnotationMenuItem = ((System.Windows.Controls.MenuItem)(target));
            this.changeRangeAnnotationMenuItem.Click += new System.Windows.RoutedEventHandler(this.OnCaliperAnnotationSelected);
            return;
            case 37:
            this.changeRangeAnnotationSelector = ((VALLEVEX.Controls.AnnotationSelector.AnnotationSelector)(target));
            return;
            case 38:
            this.sepCaliperSetMaxMin = ((System.Windows.Controls.Separator)(target));
            return;
            case 39:
            this.setMaximuHRMenuItem = ((System.Windows.Controls.MenuItem)(target));
            this.setMaximuHRMenuItem.Click += new System.Windows.RoutedEventHandler(this.ApplyMaxHrEvents);
            return;
            case 40:
            this.setMinimumHRMenuItem = ((System.Windows.Controls.MenuItem)(target));
            this.setMinimumHRMenuItem.Click += new System.Windows.RoutedEventHandler(this.ApplyMinHrEvents);
            return;
            case 41:
            this.addUserSeparator = ((System.Windows.Controls.Separator)(target));
            return;
            case 42:
            this.addUserEventMenuItem = ((System.Windows.Controls.MenuItem)(target));
            this.addUserEventMenuItem.Click += new System.Windows.RoutedEventHandler(this.ShowEventsInCaliperRange);
            return;
            case 43:
            this.addNoisySeparatorItem = ((System.Windows.Controls.Separator)(target));
            return;
            case 44:
            this.addNoisyMenuItem = ((System.Windows.Controls.MenuItem)(target));
            this.addNoisyMenuItem.Click += new System.Windows.RoutedEventHandler(this.AddNoisyRegionFromCaliper);
            return;
            default:
            this.contentLoaded = true;
            break;
            }
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IStyleConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 13:
            System.Windows.EventSetter eventSetter;
            eventSetter = new System.Windows.EventSetter();
            eventSetter.Event = System.Windows.UIElement.PreviewMouseDownEvent;
            eventSetter.Handler = new System.Windows.Input.MouseButtonEventHandler(this.OnPrintComboSelectionChanged);
            ((System.Windows.Style)(target)).Setters.Add(eventSetter);
            break;
            }
        }

        static StripViewer() {
            CanEditProperty = DependencyProperty.Register(Resources2.StringTable.ubw(124934), typeof(bool), typeof(StripViewer), new UIPropertyMetadata(true));
            ActualSampleProperty = DependencyProperty.Register(Resources2.StringTable.ubw(36490), typeof(long), typeof(StripViewer), new UIPropertyMetadata(0L, new PropertyChangedCallback(OnActualSampleChanged)));
            IsRRVisibleProperty = DependencyProperty.Register(Resources2.StringTable.ubw(124952), typeof(bool), typeof(StripViewer), new UIPropertyMetadata(true, new PropertyChangedCallback(OnIsRRVisibleChanged)));
            ShowCaliperProperty = DependencyProperty.Register(Resources2.StringTable.ubw(124978), typeof(bool), typeof(StripViewer), new UIPropertyMetadata(false, new PropertyChangedCallback(OnShowCaliperChanged)));
            GainProperty = DependencyProperty.Register(Resources2.StringTable.ubw(64292), typeof(double), typeof(StripViewer), new UIPropertyMetadata(10d, new PropertyChangedCallback(OnGainChanged)));
            ScaleProperty = DependencyProperty.Register(Resources2.StringTable.ubw(1144), typeof(double), typeof(StripViewer), new UIPropertyMetadata(25d, new PropertyChangedCallback(OnScaleChanged)));
            IsFiltersEnabledProperty = DependencyProperty.Register(Resources2.StringTable.ubw(125004), typeof(bool), typeof(StripViewer), new UIPropertyMetadata(true, new PropertyChangedCallback(OnIsFiltersEnabledChanged)));
            enumDisplayer = new VALLEVEX.Data.Tools.EnumDisplayer(typeof(PrintModes));
        }
    }
}
