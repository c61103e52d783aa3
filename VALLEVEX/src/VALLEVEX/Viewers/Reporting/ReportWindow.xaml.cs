using System;
using System.Collections.Generic;
using System.Windows;

namespace VALLEVEX.Viewers.Reporting
{
    /// <summary>
    /// Простое расширение, реализующее интерфейс IDisposable и не позволяющее отжать все командные кнопки,
    /// так как для экрана отчёта важно, чтобы хотя бы одна кнопка всегда была нажата.
    /// </summary>
    public class AllToggleButtonsUncheckPreventer : IDisposable
    {
        /// <summary>
        /// Buttons are kept in add order; duplicates are rejected, so each button carries exactly
        /// one Unchecked subscription from this object.
        /// </summary>
        private List<System.Windows.Controls.Primitives.ToggleButton> m_ButtonCollection;
        /// <summary>
        /// Флаг для отслеживания состояния обработки Dispose. Дополнительно его значение используется в финализирующем методе класса.
        /// </summary>
        private bool m_IsDisposed;
        /// <summary>
        /// Возвращать ли отжатую кнопку в нажатое состояние, если среди кнопок не осталось ни одной нажатой.
        /// </summary>
        private bool m_RestoreEnabled;

        public AllToggleButtonsUncheckPreventer()
        {
            m_ButtonCollection = new List<System.Windows.Controls.Primitives.ToggleButton>();
            m_RestoreEnabled = true;
        }

        /// <summary>
        /// While restore is off, unchecking any button is let through, so all buttons may end up
        /// unchecked until CheckIfNoneChecked is called.
        /// </summary>
        internal void DisableRestore()
        {
            m_RestoreEnabled = false;
        }

        internal void EnableRestore()
        {
            m_RestoreEnabled = true;
        }

        /// <summary>
        /// Used after restore is turned back on: if every button is unchecked, the given button is
        /// forced back to checked.
        /// </summary>
        internal void CheckIfNoneChecked(System.Windows.Controls.Primitives.ToggleButton toggleButton)
        {
            if (AreAllButtonsUnchecked())
            {
                toggleButton.IsChecked = true;
            }
        }

        public void AddNewToggleButton(System.Windows.Controls.Primitives.ToggleButton toggleButton)
        {
            if (toggleButton == null)
                throw new NullReferenceException("Не задана toggleButton");
            // A second add would attach the handler twice and one Dispose pass would remove only
            // one of them.
            if (m_ButtonCollection.Contains(toggleButton))
                throw new ArgumentException("Эта TogleButton уже добавлена в коллекцию. Уже нельзя её добавить еще раз.");

            m_ButtonCollection.Add(toggleButton);
            toggleButton.Unchecked += new RoutedEventHandler(ButtonProtector_Unchecked);
        }

        /// <summary>
        /// Методы подписки для кнопок коллекции, которые обрабатывает сработку Unchecked.
        /// Если возврат включён и нажатых кнопок не осталось - переключает кнопку обратно в Checked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonProtector_Unchecked(object sender, RoutedEventArgs e)
        {
            // With restore off the uncheck stands even if it leaves no button pressed.
            if (m_RestoreEnabled == false)
            {
                return;
            }

            //если среди кнопок не осталось ни одной нажатой, то отжатие не допускается
            if (AreAllButtonsUnchecked() == true)
            {
                    (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked = true;
            }
        }        
        
        /// <summary>
        /// IsChecked.Value throws on a three-state button whose IsChecked is null, so buttons are
        /// expected to hold only true or false. An empty collection counts as all unchecked.
        /// </summary>
        private bool AreAllButtonsUnchecked()
        {
            int count_of_pressed_buttons = 0;
            
            for (int i = 0; i < m_ButtonCollection.Count; i++)
            {
                if (m_ButtonCollection[i].IsChecked.Value == true)
                {
                    count_of_pressed_buttons++;
                }
            }
            return count_of_pressed_buttons == 0;
        }

        /// <summary>
        /// Освобождение ресурсов объекта.
        /// </summary>
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // The finalizer has nothing left to do once handlers are removed here.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Handlers are removed only when disposing is true; from the finalizer the button list may
        /// already be collected, so it is not touched.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.m_IsDisposed)
            {
                // If disposing equals true, dispose all managed resources.
                if (disposing)
                {
                    //удаляем подписки на всех добавленных кнопках =)
                    for (int i = 0; 
                        i < m_ButtonCollection.Count; 
                        i++)
                    {
                        m_ButtonCollection[i].Unchecked -= new RoutedEventHandler(ButtonProtector_Unchecked);
                    }
                }

                // Set even on the finalizer path so repeated calls do nothing.
                m_IsDisposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Финализирующий метод расширения.
        /// </summary>
        ~AllToggleButtonsUncheckPreventer()
        {
            Dispose(false);
        }
    }
}
