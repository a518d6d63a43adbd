/*
 * Backs a WPF dialog that builds a fit function as a sum of terms, shows each term as a clickable
 * label, and lets a grid edit the parameters of the selected term. Every assignment to Function
 * rebuilds the label list through RebuildFunctionSegments, which also selects the first label and
 * so refreshes the parameter grid. Commands add Gaussian, Lorentzian or polynomial terms, delete
 * one term, or reset everything. Changes that alter an existing sum in place call
 * RebuildFunctionSegments directly, because the Function setter does not run for them. At most one
 * polynomial term is kept, and OnCellEditEnding writes grid edits back into the selected term.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RalleLin.Formatting;
using RalleLin.MathFunctions;

namespace FTSUserInterface.Dialogs
{
    internal sealed class EditFunctionDialogViewModel : NotifyPropertyChangeBase
    {
        /// <summary>
        /// The function being edited, which is either a single term or a sum of terms.
        /// </summary>
        private IModelFunction _function;
        private MathFunctionLabel _selectedLabel;
        private string _explanation;
        /// <summary>
        /// Labels for the terms in display order; this is null until Function is first assigned.
        /// </summary>
        private IList<MathFunctionLabel> _segments;

        internal EditFunctionDialogViewModel(Window owner)
        {
            // The field is set directly, so no labels are built here; FunctionSegments stays null
            // until Function is assigned, and Parameters falls back to this default.
            _function = DefaultFunction();
            _explanation = string.Empty;
            Owner = owner;

            HelpTitle =
              "Here you can build the function to fit to the data. The function is a sum of different terms." +
              " Add a new term by clicking on 'Add'. Remove a term by clicking on the term to remove and click 'Delete'";
        }

        #region Presentation Functions

        public ICommand AddGaussian
        {
            get
            {
                // Each read returns a new RelayCommand bound to the same handler.
                return new RelayCommand(AddGaussianComponent);
            }
        }

        public ICommand AddLorentzian
        {
            get
            {
                return new RelayCommand(AddLorentzianComponent);
            }
        }

        public ICommand AddPolynomial
        {
            get
            {
                return new RelayCommand(AddPolynomialComponent);
            }
        }

        public ICommand DeleteSelectedItem
        {
            get
            {
                // The delete command is enabled only while a label is selected.
                return new RelayCommand(DeleteSelectedComponent, CanDeleteSelectedComponent);
            }
        }

        public ICommand DeleteAll
        {
            get
            {
                return new RelayCommand(DeleteAllComponents);
            }
        }

        #endregion

        public string HelpTitle
        {
            get;
            set;
        }

        /// <summary>
        /// Setting this rebuilds the labels, selects the first one and raises Parameters, so the
        /// view follows the new function; a null value is replaced by the default polynomial during
        /// the rebuild.
        /// </summary>
        public IModelFunction Function
        {
            get
            {
                return _function;
            }
            set
            {
                _function = value;
                RebuildFunctionSegments();
            }
        }

        public Window Owner
        {
            get;
            private set;
        }

        /// <summary>
        /// Moves the highlight from the previous label to the new one through IsSelected, then
        /// updates the explanation text and raises both SelectedLabel and Parameters so the grid
        /// shows the new term's parameters.
        /// </summary>
        public MathFunctionLabel SelectedLabel
        {
            get
            {
                return _selectedLabel;
            }
            private set
            {
                if (_selectedLabel != null)
                {
                    _selectedLabel.IsSelected = false;
                }
                _selectedLabel = value;
                if (_selectedLabel != null)
                {
                    _selectedLabel.IsSelected = true;
                }
                ParameterExplanation = "Parameters for " + _selectedLabel.FunctionName;
                NotifyPropertyChanged("SelectedLabel");
                NotifyPropertyChanged("Parameters");
            }
        }

        public string ParameterExplanation
        {
            get { return _explanation; }
            private set
            {
                _explanation = value;
                NotifyPropertyChanged("ParameterExplanation");
            }
        }

        public IList<MathFunctionLabel> FunctionSegments
        {
            get
            {
                return _segments;
            }
            private set
            {
                _segments = value;
                NotifyPropertyChanged("FunctionSegments");
            }
        }

        /// <summary>
        /// Picks the parameter source in this order: the selected label's term, else the first
        /// label's term, else the whole function, else a newly assigned default, which also
        /// rebuilds the labels. OnCellEditEnding relies on this row order when it maps a row index
        /// back to a parameter.
        /// </summary>
        public IList<FunctionParameter> Parameters
        {
            get
            {
                if (SelectedLabel != null)
                {
                    return SelectedLabel.Function.ListParameters();
                }

                if (FunctionSegments != null)
                {
                    return FunctionSegments[0].Function.ListParameters();
                }

                if (Function != null)
                {
                    return Function.ListParameters();
                }

                Function = DefaultFunction();
                return Function.ListParameters();
            }
        }

        #region Grid Update Callback

        /// <summary>
        /// Called by the grid when an edit is committed; the row index is used as the parameter
        /// index within the selected term, which matches the rows that Parameters supplied.
        /// </summary>
        public void OnCellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            int columnDiplayIndex = e.Column.DisplayIndex;
            int parameterIndex = e.Row.GetIndex();
            IModelFunction modifiedFunction = SelectedLabel.Function;
            FunctionParameter param = modifiedFunction.ListParameters()[parameterIndex];
            
            // Display column 2 holds the Fix checkbox; an indeterminate (null) state leaves the
            // parameter unchanged.
            if (columnDiplayIndex == 2)
            {
                CheckBox chkBox = e.EditingElement as CheckBox;
                if (chkBox.IsChecked.HasValue)
                {
                    param.Fix = chkBox.IsChecked.Value;
                    // The changed parameter is written back by index so that the term itself holds
                    // the new setting.
                    modifiedFunction.UpdateParameter(parameterIndex, param);
                }
            }
            else if (columnDiplayIndex == 3)
            {
                // Display column 3 holds the value text; text that does not parse as a double, for
                // example "abc", is ignored and the old value stays.
                TextBox txtBox = e.EditingElement as TextBox;
                double newValue = 0;
                if (double.TryParse(txtBox.Text, out newValue))
                {
                    param.Value = newValue;
                    modifiedFunction.UpdateParameter(parameterIndex, param);
                }
            }
        }

        #endregion

        #region Internal Functions

        /// <summary>
        /// The fallback is a second-order polynomial, since the constructor argument is the order,
        /// as AddPolynomialComponent passes it.
        /// </summary>
        private static IModelFunction DefaultFunction()
        {
            return new ModelFunction_Polynomial(2);
        }

        private void RebuildFunctionSegments()
        {
            if (_function == null)
                _function = DefaultFunction();

            ObservableCollection<MathFunctionLabel> temp = new ObservableCollection<MathFunctionLabel>();
            // A function that is not a composite gets one label with no prefix or suffix.
            ModelFunction_Composite compositeFunction = _function as ModelFunction_Composite;

            if (compositeFunction == null)
            {
                temp.Add(CreateNewLabel(_function));
            }
            else
            {
                // For a composite, each label gets a suffix that counts terms of the same type in
                // order of appearance, and every label after the first gets a "+ " prefix. For
                // example, the parts Gaussian, Gaussian, Lorentzian get suffixes built from "_1",
                // "_2" and "_1", each passed through TexParser.ToUnicodeString.
                Dictionary<Type, int> typeCounter = new Dictionary<Type, int>();
                TexParser parser = new TexParser();

                IList<IModelFunction> parts = compositeFunction.ListParts();

                temp.Add(CreateNewLabel(parts[0], string.Empty, parser.ToUnicodeString("_1")));
                typeCounter.Add(parts[0].GetType(), 1);

                for (int i = 1; i < parts.Count; ++i)
                {
                    Type newType = parts[i].GetType();
                    if (typeCounter.ContainsKey(newType))
                    {
                        int count = typeCounter[newType];
                        temp.Add(CreateNewLabel(parts[i], "+ ", parser.ToUnicodeString("_" + (count + 1).ToString())));
                        typeCounter[newType] = count + 1;
                    }
                    else
                    {
                        temp.Add(CreateNewLabel(parts[i], "+ ", parser.ToUnicodeString("_1")));
                        typeCounter.Add(newType, 1);
                    }
                }
            }

            // Old labels are unhooked from the click handler before the list is swapped, so
            // discarded labels no longer change the selection.
            DeleteOldLabels();
            FunctionSegments = temp;
            // Selecting the first label highlights it and points the grid at its parameters.
            SelectedLabel = temp[0];
            NotifyPropertyChanged("Parameters");
        }

        /// <summary>
        /// A clicked label becomes the selection, which highlights it and switches the grid to that
        /// label's term.
        /// </summary>
        void newLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MathFunctionLabel newSelection = sender as MathFunctionLabel;
            SelectedLabel = newSelection;
            NotifyPropertyChanged("Parameters");
        }

        private MathFunctionLabel CreateNewLabel(IModelFunction contents)
        {
            return CreateNewLabel(contents, string.Empty, string.Empty);
        }

        /// <summary>
        /// Every label is hooked to the shared click handler here, and DeleteOldLabels undoes this
        /// on each rebuild.
        /// </summary>
        private MathFunctionLabel CreateNewLabel(IModelFunction contents, string prefix, string suffix)
        {
            MathFunctionLabel newLabel = new MathFunctionLabel(contents, prefix, suffix);
            newLabel.MouseDown += newLabel_MouseDown;
            return newLabel;
        }

        private void DeleteOldLabels()
        {
            if (FunctionSegments == null || FunctionSegments.Count == 0)
            {
                return;
            }

            foreach (MathFunctionLabel label in FunctionSegments)
            {
                label.MouseDown -= newLabel_MouseDown;
            }
        }

        private void AddGaussianComponent()
        {
            AddComponent(new ModelFunction_Gaussian());
        }

        private void AddLorentzianComponent()
        {
            AddComponent(new ModelFunction_Lorentzian());
        }

        /// <summary>
        /// True when the function is itself a polynomial or is a composite with at least one
        /// polynomial part.
        /// </summary>
        private bool FunctionContainsPolynomialComponent()
        {
            ModelFunction_Composite composite = _function as ModelFunction_Composite;
            if (composite != null)
            {
                return CompositeFunctionContainsPolynomialPart(composite);
            }

            if (_function is ModelFunction_Polynomial)
            {
                return true;
            }

            return false;
        }

        private static bool CompositeFunctionContainsPolynomialPart(ModelFunction_Composite composite)
        {
            IList<IModelFunction> parts = composite.ListParts();
            foreach (IModelFunction part in parts)
            {
                if (part is ModelFunction_Polynomial)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes only the first polynomial part found and does not rebuild the labels.
        /// </summary>
        private void RemovePolynomialTerm()
        {
            ModelFunction_Composite composite = _function as ModelFunction_Composite;
            IList<IModelFunction> parts = composite.ListParts();
            foreach (IModelFunction part in parts)
            {
                if (part is ModelFunction_Polynomial)
                {
                    composite.RemovePart(part);
                    return;
                }
            }
        }

        /// <summary>
        /// Swaps the first polynomial part for a new one of the given order, then rebuilds the
        /// labels because the composite is changed in place; throws InvalidOperationException when
        /// there is no polynomial part.
        /// </summary>
        private void ReplacePolynomialTerm(int order)
        {
            ModelFunction_Composite composite = _function as ModelFunction_Composite;
            IList<IModelFunction> parts = composite.ListParts();
            foreach (IModelFunction part in parts)
            {
                if (part is ModelFunction_Polynomial)
                {
                    composite.ReplacePart(new ModelFunction_Polynomial(order), part);
                    RebuildFunctionSegments();
                    return;
                }
            }

            throw new InvalidOperationException("Term must contain polynomial to replace");
        }

        /// <summary>
        /// Keeps the rule of one polynomial per function: if one already exists, the user must
        /// confirm replacing it before being asked for the order.
        /// </summary>
        private void AddPolynomialComponent()
        {
            bool containsPolynomial = FunctionContainsPolynomialComponent();
            if (containsPolynomial &&
                MessageBox.Show("The final function must only contain one polynomial term. Do you want to replace the existing polynomial term?.",
                      "Restriction", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) != MessageBoxResult.Yes)
            {
                return;
            }

            // Ask the user what degree the polynomial needs to have
            QuerySelectionDialog dialog = new QuerySelectionDialog("Select the Order of the Polynomial", 2, 0, 9, 0);
            dialog.Owner = Owner;
            if (dialog.ShowDialog() == true)
            {
                // The chosen order then takes one of three paths: add a new term when no
                // polynomial exists, replace the whole function when it is itself a polynomial, or
                // swap the part inside a composite.
                int order = (int)dialog.SelectedValue;

                if (!containsPolynomial)
                {
                    AddComponent(new ModelFunction_Polynomial(order));
                    return;
                }

                if (_function is ModelFunction_Polynomial)
                {
                    Function = new ModelFunction_Polynomial(order);
                    return;
                }

                if (_function is ModelFunction_Composite)
                {
                    ReplacePolynomialTerm(order);
                    return;
                }

                MessageBox.Show("Oops, an error occurred. Could not create the polynomial.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// A null function simply becomes the new term. A function that is not a sum is wrapped
        /// together with the new term in a new ModelFunction_Sum, which goes through the Function
        /// setter. An existing sum gets the part appended in place.
        /// </summary>
        private void AddComponent(IModelFunction newComponent)
        {
            if (_function == null)
            {
                Function = newComponent;
                return;
            }

            ModelFunction_Sum composite = _function as ModelFunction_Sum;
            if (composite == null)
            {
                // Simple sum function
                Function = new ModelFunction_Sum(new IModelFunction[] { Function, newComponent });
            }
            else
            {
                // Composite
                composite.AddPart(newComponent);
                // The sum is the same instance, so the Function setter does not run and the labels
                // must be rebuilt here.
                RebuildFunctionSegments();
            }
        }

        private bool CanDeleteSelectedComponent()
        {
            return (SelectedLabel != null);
        }

        /// <summary>
        /// Deleting from a function that is not a sum resets it to the default polynomial. A sum of
        /// two parts collapses to the part that was not selected, compared by reference; for
        /// example, deleting part 0 of (A + B) leaves B as the whole function. Larger sums drop the
        /// selected part in place and rebuild the labels.
        /// </summary>
        private void DeleteSelectedComponent()
        {
            if (!(Function is ModelFunction_Sum composite))
            {
                Function = DefaultFunction();
            }
            else
            {
                if (composite.NumberOfParts() == 2)
                {
                    // Only one function component left.  Return that components
                    IModelFunction finalFunction = composite.ListParts()[0];
                    if (finalFunction == SelectedLabel.Function)
                    {
                        finalFunction = composite.ListParts()[1];
                    }
                    Function = finalFunction;
                }
                else
                {
                    // Remove the selected component
                    composite.RemovePart(SelectedLabel.Function);
                    RebuildFunctionSegments();
                }
            }
        }

        private void DeleteAllComponents()
        {
            // Resetting through the Function setter rebuilds the labels down to the single default
            // polynomial.
            Function = DefaultFunction();
        }

        #endregion

    }
}
