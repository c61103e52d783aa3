using System.Windows;
using System.Windows.Controls;
using VALLEVEX.Data;
using VALLEVEX.Data.Tools;

namespace VALLEVEX.Viewers.Controls
{
    /// <summary>
    /// Логика взаимодействия для ModifyEventsNumber.xaml
    /// </summary>
    public partial class ModifyEventsNumber : UserControl
    {
        /// <summary>
        /// The count can be set from minimum to maximum, in steps of increment.
        /// </summary>
        public ModifyEventsNumber(int minimum, int maximum, int increment)
        {
            InitializeComponent();
            this.numericUpDownControlEventsAmount.Minimum = minimum;
            this.numericUpDownControlEventsAmount.Maximum = maximum;
            this.numericUpDownControlEventsAmount.Increment = increment;
        }

        #region AttributeProperty
        #region AttributeProperty DialogResultEventHandler
        /// <summary>
        /// Делегат для возвращения результата из элемента управления.
        /// </summary>
        /// <param name="res">Результат обработки данных.</param>
        public delegate void DialogResultEventHandler(bool res);
        /// <summary>
        /// Событие делегата DialogResultEventHandler.
        /// </summary>
        public event DialogResultEventHandler DialogResultEvent;
        #endregion AttributeProperty DialogResultEventHandler

        #region AttributeProperty EventDescription
        private string _eventDescription;

        /// <summary>
        /// Описание типа события.
        /// </summary>
        public string EventDescription
        {
            get { return this._eventDescription; }
            set
            {
                this._eventDescription = value;
                // The value must not be null, because ToString is called on it. The visible text
                // is the localized phrase, then a space, then the description.
                this.txtEventType.Text = string.Format(
                    "{0} {1}",
                    LocalizationHelper.GetLocalizedValue("aHMtMzMyMTc=_8B7A", "phrase"),
                    this._eventDescription.ToString());
            }
        }
        #endregion AttributeProperty EventDescription

        #region AttributeProperty ErrorDescription
        /// <summary>
        /// This property is write-only. Assigning an empty string clears the message.
        /// </summary>
        public string ErrorDescription
        {
            set { this.txtError.Text = value; }
        }
        #endregion AttributeProperty ErrorDescription

        #region AttributeProperty EventsNumber
        /// <summary>
        /// Новой количество обнаруженных блоков событий.
        /// </summary>
        public int EventsNumber
        {
            get {
                // The explicit cast drops any fractional part, so 3.7 becomes 3. A value outside
                // the int range throws an OverflowException.
                var res = (int)this.numericUpDownControlEventsAmount.Value;
                return res;
            }
            set
            {
                // Every int fits in a decimal exactly, so no precision is lost here.
                this.numericUpDownControlEventsAmount.Value = (decimal)value;
            }
        }
        #endregion AttributeProperty EventsNumber

        /// <summary>
        /// The event type whose count is edited; shown through EventDescription.
        /// </summary>
        public EventType EventType
        {
            get { return this._eventType; }
            set
            {
                this._eventType = value;
                DisplayStringAttribute[] attributes = (DisplayStringAttribute[])typeof(EventType).GetField(value.ToString())
                    .GetCustomAttributes(typeof(DisplayStringAttribute), true);
                this.EventDescription = enumDisplayer.GetDisplayString(attributes) ?? value.ToString();
            }
        }
        private EventType _eventType;
        private static readonly EnumDisplayer enumDisplayer = new EnumDisplayer(typeof(EventType));

        /// <summary>
        /// A note under the count (e.g. that it is the original value); shares the error line.
        /// </summary>
        public string ModificationLabel
        {
            set { this.ErrorDescription = value; }
        }

        /// <summary>
        /// The count the user set.
        /// </summary>
        public int ModifiedEventsNumber
        {
            get { return this.EventsNumber; }
        }
        #endregion AttributeProperty

        #region EventHandling 
        /// <summary>
        /// Обработка визуального события увеличения/уменьшения числа обнаруженных аномальных блоков.
        /// </summary>
        /// <param name="sender">Объект-источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private void NumericUpDownControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            // Any change to the count clears the previous error, so the message never outlives the
            // number it was about.
            this.ErrorDescription = string.Empty;
        }

        #region Кнопки: Обработка визуального управления [Подтвердить/Не подтверждать]
        /// <summary>
        /// Подтверждаем количество событий.
        /// </summary>
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber, OK does nothing. Closing the panel and reading EventsNumber are
            // left to the host.
            if (this.DialogResultEvent != null)
                this.DialogResultEvent(true);
        }

        /// <summary>
        /// Не подтверждаем количество событий, 
        /// выбранное пользователем.
        /// </summary>
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {            
            // Cancel reports false through the same event, so the host tells the buttons apart
            // only by this flag.
            if (this.DialogResultEvent != null)
                this.DialogResultEvent(false);
        }
        #endregion Кнопки: Обработка визуального управления [Подтвердить/Не подтверждать]
        #endregion EventHandling
    }
}
