/*
 * Builds one radio button per acquisition channel of a multi-channel device, hands them to a
 * RedoPiezoAlignmentDialog, and keeps the channel index of the button the user picked. The
 * constructor creates the buttons once; each Show builds a new dialog over the same buttons and
 * stores the selected tag, which ChannelIndexOfChosenSource then returns.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FTSGUI;
using System.Windows.Forms;
using RalleLin;
using System.Drawing;

namespace FTSGUIController
{
    class RedoAutoAlignmentController
    {
        public const int radioButtonHeight = 17;
        public const int startingYLocation = 30;
        int chosenRadioButton;
        RadioButton[] radioButtons;
        RedoPiezoAlignmentDialog dialog;

        /// <summary>
        /// Any exception while building the buttons is shown to the user and then rethrown, so no
        /// instance is created.
        /// </summary>
        public RedoAutoAlignmentController(IMultipleChannelInterferogramAcquiringDevice dev)
        {
            try
            {
                radioButtons = MakeRadioButtonsDynamically(dev);
            }
            catch (System.Exception E)
            {
                MessageBox.Show("Some error occurred: " + E, "Error in Settings", MessageBoxButtons.OK,
                   MessageBoxIcon.Error);
                throw;
            }
        }

        /// <summary>
        /// Instructs RedoPiezoAlignmentDialog to show a dialog.
        /// </summary>
        public DialogResult Show()
        {
            
            // chosenRadioButton is read from the dialog after ShowPiezoDialog returns, and then
            // the dialog's result is passed on.
            dialog = new RedoPiezoAlignmentDialog(radioButtons);
            dialog.ShowPiezoDialog();
            chosenRadioButton = dialog.SelectedRadioButtonTag;
            return dialog.DialogResult;
        }

        /// <summary>
        /// Returns an array of RadioButtons attached to the device for use in setting them up.
        /// </summary>
        public RadioButton[] MakeRadioButtonsDynamically(IMultipleChannelInterferogramAcquiringDevice multChanDev)
        {
            int numChannels = multChanDev.NumberOfChannels;
            RadioButton [] radioButtons= new RadioButton[numChannels];
            RadioButton radioButton = null;
 
        
            for (int i = 0; i < numChannels; ++i)
            {
                radioButton = new RadioButton();
 
                CommonConfiguration(ref radioButton);

                IndividualConfiguration(ref radioButton, i, multChanDev);
 
                radioButtons[i] = radioButton;
            }

            return radioButtons;
        }

        /// <summary>
        /// Makes and configures a single RadioButton for the given channel.
        /// </summary>
        public RadioButton MakeAndConfigureRadioButton(int i, IMultipleChannelInterferogramAcquiringDevice dev)
        {
            RadioButton radioButton = null;

            radioButton = new RadioButton();

            CommonConfiguration(ref radioButton);
            
            IndividualConfiguration(  ref radioButton,
                                            i,
                                            dev);
            return radioButton;
        }

        /// <summary>
        /// Applies the settings every button shares: auto size, a 79 by radioButtonHeight starting
        /// size, a tab stop and the visual style background.
        /// </summary>
        public void CommonConfiguration(ref RadioButton button)
        {
            button.AutoSize = true;
            System.Drawing.Size radioButtonCommonSize =
                new System.Drawing.Size(79, radioButtonHeight);

            button.Size = radioButtonCommonSize;
            button.TabStop = true;
            button.UseVisualStyleBackColor = true;
        }

        /// <summary>
        /// The position index drives layout, tab order and name, while the device's own
        /// ChannelIndex drives label and Tag, so the two may differ. Buttons stack at x 20 with y =
        /// (index + 1) * startingYLocation, e.g. index 0 at y 30 and index 2 at y 90.
        /// </summary>
        public void IndividualConfiguration(ref RadioButton button,
                                                            int index,
                                                            IMultipleChannelInterferogramAcquiringDevice mulChannelIntAcqDevice)
        {
            int channelIndex =
                mulChannelIntAcqDevice.
                    InterferogramAcquisitionChannels[ index ].
                        ChannelIndex;

            button.TabIndex = index;
            button.Name = 
                "radioButton" +
                        index;

            Point postButtonPoint = new Point( 20, (index + 1) * startingYLocation );
            
            button.Location = postButtonPoint;
            button.Text =
                mulChannelIntAcqDevice.
                    GetChannelIdentifier((ushort)channelIndex);

            // Tag carries the device channel index rather than the button position.
            button.Tag = channelIndex;
        }

        /// <summary>
        /// Holds the value last read from the dialog in Show, or whatever a caller sets; it is 0
        /// before any Show.
        /// </summary>
        public int ChannelIndexOfChosenSource
        {
            get
            { return chosenRadioButton; }
            set
            { this.chosenRadioButton = value; }
        }
        
    }
}
