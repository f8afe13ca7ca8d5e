using PasswordManager.Data;
using PasswordManager.Services;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PasswordManager.Controls.NewRecords
{
    /// <summary>
    /// Interaction logic for FieldControl.xaml
    /// </summary>
    public partial class FieldControl : UserControl
    {
        /// <summary>
        /// Gets or sets the control model.
        /// </summary>
        /// <value>
        /// The control model.
        /// </value>
        public ControlModel controlModel { get; set; } = new ControlModel();

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldControl"/> class.
        /// </summary>
        public FieldControl()
        {
            // The inner grid binds to controlModel rather than the inherited data context, so a
            // new DataContext reaches the grid only through setData.
            InitializeComponent();

            // Bind the data context correctly
            gridControl.DataContext = controlModel;
        }

        /// <summary>
        /// Handles the DataContextChanged event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A context that is not a DataField sets the model's field to null.
            controlModel.setData(DataContext as DataField);
        }

        /// <summary>
        /// Occurs when [on delete field].
        /// </summary>
        public event EventHandler<Guid>? onDeleteField;

        /// <summary>
        /// Handles the MouseEnter event of the Border control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void Border_MouseEnter(object sender, MouseEventArgs e)
        {
            // The delete button is shown at full opacity only while the pointer is over the field,
            // and at half opacity otherwise.
            buttonDelete.Opacity = 1.0;
        }

        /// <summary>
        /// Handles the MouseLeave event of the Border control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs"/> instance containing the event data.</param>
        private void Border_MouseLeave(object sender, MouseEventArgs e)
        {
            buttonDelete.Opacity = 0.50;
        }

        /// <summary>
        /// Handles the MouseLeftButtonUp event of the buttonDelete control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void buttonDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Both template fields and record fields can be deleted; the owner removes the field
            // by the raised id. Any other context raises nothing.
            Guid fieldId = Guid.Empty;
            if (DataContext is DataTemplateField == true)
            {
                fieldId = (DataContext as DataTemplateField).fieldId;
            }
            else if(DataContext is DataField == true)
            {
                fieldId = (DataContext as DataField).fieldId;
            }
            else
            {
                return;
            }

            onDeleteField?.Invoke(this, fieldId);
        }

        /// <summary>
        /// Handles the TextChanged event of the textValue control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
        private void textValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Validation reads dataField.fieldValue, so its result depends on the binding having
            // already pushed the typed text into the field. A removed field's control loses its
            // field, and its boxes clear with it: nothing is left to validate.
            if (controlModel.dataField == null)
            {
                return;
            }
            controlModel.validateValue();
        }

        /// <summary>
        /// FieldControlModel class
        /// </summary>
        public class ControlModel : NotifyBase
        {
            /// <summary>
            /// Data Field
            /// </summary>
            private DataField _dataField;

            /// <summary>
            /// Gets or sets the data field.
            /// </summary>
            public DataField dataField
            {
                get
                {
                    return _dataField;
                }
                set
                {
                    setProperty(ref _dataField, value);
                }
            }


            /// <summary>
            /// The error message
            /// </summary>
            private string _errorMessage = "";
            /// <summary>
            /// Gets or sets the error message.
            /// </summary>
            /// <value>
            /// The error message.
            /// </value>
            public string errorMessage
            {
                get
                {
                    return _errorMessage;
                }
                set
                {
                    setProperty(ref _errorMessage, value);
                }
            }

            /// <summary>
            /// Sets the data.
            /// </summary>
            /// <param name="newDataField">The new data field.</param>
            public void setData(DataField newDataField)
            {
                this.dataField = newDataField;
            }

            /// <summary>
            /// Validates the value.
            /// </summary>
            public void validateValue()
            {
                // Resetting first clears an earlier error once the value is filled in.
                errorMessage = "";
                // Only null or empty counts as missing; a value of spaces passes as filled.
                if (dataField.isRequired && string.IsNullOrEmpty(dataField.fieldValue) )
                {
                    errorMessage = "Field is required";
                }
            }
        }
    }
}
