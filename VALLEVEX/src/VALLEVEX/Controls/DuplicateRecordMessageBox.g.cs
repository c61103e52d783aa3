#pragma warning disable 1591

namespace VALLEVEX.Controls {
    
    
    /// <summary>
    /// DuplicateRecordMessageBox
    /// </summary>
    public class DuplicateRecordMessageBox : VALLEVEX.Data.ShaderWindow, System.Windows.Markup.IComponentConnector {
        
        public bool IsOverwrite;
        
        internal System.Windows.Controls.Button btnOverwrite;
        
        internal System.Windows.Controls.Button btnDownload;
        
        internal System.Windows.Controls.Button btnCancel;
        
        private bool _contentLoaded;

        public DuplicateRecordMessageBox() {
            this.InitializeComponent();
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e) {
        	IsOverwrite = true;
        	DialogResult = true;
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Button_Click_1(object sender, System.Windows.RoutedEventArgs e) {
        	IsOverwrite = false;
        	DialogResult = true;
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/VALLEVEX;component/src/vallevex/controls/duplicaterecordmessagebox.xaml", System.UriKind.Relative);
            
            System.Windows.Application.LoadComponent(this, resourceLocater);

            // The XAML has no x:Class, so its named elements are connected here by name, in the
            // order of their connection ids.
            string[] connectedNames = new string[] { "btnOverwrite", "btnDownload", "btnCancel" };
            for (int i = 0; i < connectedNames.Length; i++) {
                ((System.Windows.Markup.IComponentConnector)this).Connect(i + 1, this.FindName(connectedNames[i]));
            }
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        internal System.Delegate CreateHandlerDelegate(System.Type delegateType, string handler) {
            return System.Delegate.CreateDelegate(delegateType, this, handler);
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            switch (connectionId)
            {
            case 1:
            this.btnOverwrite = ((System.Windows.Controls.Button)(target));
            
            this.btnOverwrite.Click += new System.Windows.RoutedEventHandler(this.Button_Click);
            
            return;
            case 2:
            this.btnDownload = ((System.Windows.Controls.Button)(target));
            
            this.btnDownload.Click += new System.Windows.RoutedEventHandler(this.Button_Click_1);
            
            return;
            case 3:
            this.btnCancel = ((System.Windows.Controls.Button)(target));
            return;
            }
            this._contentLoaded = true;
        }
    }
}

#pragma warning restore 1591
