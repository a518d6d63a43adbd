namespace RalleLin.Devices.OSA20X.Configuration
{
    partial class OSADeviceSetupPanel
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (_device != null)
            {
                _device.OnSetupDone -= OnAutoSetupDone;
            }

            // Let's signals to our settings panel.
            if (settingsPanel_acquisition != null)
            {
                settingsPanel_acquisition.Dispose();
                settingsPanel_acquisition = null;
            }

            if (settingsPanel_environment != null)
            {
                settingsPanel_environment.Dispose();
                settingsPanel_environment = null;
            }

            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur de composants

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            tabControl = new System.Windows.Forms.TabControl();
            tabPage_basicSettings = new System.Windows.Forms.TabPage();
            tabPage_acquisition = new System.Windows.Forms.TabPage();
            tabPage_environment = new System.Windows.Forms.TabPage();
            tabPage_interferogram = new System.Windows.Forms.TabPage();
            tabPage_spectrumCalculation = new System.Windows.Forms.TabPage();
            settingsPanel_basicSettings = new RalleLin.Devices.OSA20X.Configuration.SettingsPanel_BasicOSASettings();
            settingsPanel_acquisition = new RalleLin.Devices.OSA20X.Configuration.SettingsPanel_Acquistion();
            settingsPanel_environment = new RalleLin.Devices.OSA20X.Configuration.SettingsPanel_Environment();
            settingsPanel_interferogram = new RalleLin.Devices.OSA20X.Configuration.SettingsPanel_InterferogramProcessing();
            settingsPanel_spectrumCalculation = new RalleLin.Devices.OSA20X.Configuration.SettingsPanel_SpectrumCalculation();
            tabControl.SuspendLayout();
            tabPage_basicSettings.SuspendLayout();
            tabPage_acquisition.SuspendLayout();
            tabPage_environment.SuspendLayout();
            tabPage_interferogram.SuspendLayout();
            tabPage_spectrumCalculation.SuspendLayout();
            SuspendLayout();

            // tabControl
            tabControl.ItemSize = new System.Drawing.Size(70, 50);
            tabControl.SizeMode = System.Windows.Forms.TabSizeMode.Normal;
            tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            tabControl.Location = new System.Drawing.Point(0, 0);
            tabControl.Multiline = true;
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.Size = new System.Drawing.Size(596, 380);
            tabControl.TabIndex = 0;
            tabControl.ShowToolTips = true;
            // 
            // tabPage_basicSettings
            // 
            tabPage_basicSettings.Controls.Add(settingsPanel_basicSettings);
            tabPage_basicSettings.Location = new System.Drawing.Point(4, 64);
            tabPage_basicSettings.Name = "tabPage_basicSettings";
            tabPage_basicSettings.Padding = new System.Windows.Forms.Padding(3);
            tabPage_basicSettings.Size = new System.Drawing.Size(600, 310);
            tabPage_basicSettings.TabIndex = 2;
            tabPage_basicSettings.Text = Resources.TXT_Spectrum;
            tabPage_basicSettings.UseVisualStyleBackColor = true;
            tabPage_basicSettings.ToolTipText = Resources.OSA200_Configuration_SpectrumSettingsTooltip;
            // 
            // tabPage_acquisition
            // 
            tabPage_acquisition.Controls.Add(settingsPanel_acquisition);
            tabPage_acquisition.Location = new System.Drawing.Point(4, 64);
            tabPage_acquisition.Name = "tabPage_acquisition";
            tabPage_acquisition.Padding = new System.Windows.Forms.Padding(3);
            tabPage_acquisition.Size = new System.Drawing.Size(600, 310);
            tabPage_acquisition.TabIndex = 2;
            tabPage_acquisition.Text = Resources.TXT_Acquisition;
            tabPage_acquisition.UseVisualStyleBackColor = true;
            tabPage_acquisition.ToolTipText = Resources.OSA200_Configuration_InterferogramSettingsTooltip;
            // 
            // tabPage_environment
            // 
            tabPage_environment.Controls.Add(settingsPanel_environment);
            tabPage_environment.Location = new System.Drawing.Point(4, 64);
            tabPage_environment.Name = "tabPage_environment";
            tabPage_environment.Padding = new System.Windows.Forms.Padding(3);
            tabPage_environment.Size = new System.Drawing.Size(600, 310);
            tabPage_environment.TabIndex = 4;
            tabPage_environment.Text = Resources.TXT_Environment;
            tabPage_environment.UseVisualStyleBackColor = true;
            tabPage_environment.ToolTipText = Resources.OSA200_Configuration_EnvironmentSetupTooltip;
            // 
            // tabPage_interferogram
            // 
            tabPage_interferogram.Controls.Add(settingsPanel_interferogram);
            tabPage_interferogram.Location = new System.Drawing.Point(4, 64);
            tabPage_interferogram.Name = "tabPage_interferogram";
            tabPage_interferogram.Padding = new System.Windows.Forms.Padding(3);
            tabPage_interferogram.Size = new System.Drawing.Size(600, 310);
            tabPage_interferogram.TabIndex = 2;
            tabPage_interferogram.Text = Resources.TXT_Interferogram;
            tabPage_interferogram.UseVisualStyleBackColor = true;
            tabPage_interferogram.ToolTipText = Resources.OSA200_Configuration_InterferogramProcessingTooltip;
            // 
            // tabPage_spectrumCalculation
            // 
            tabPage_spectrumCalculation.Controls.Add(settingsPanel_spectrumCalculation);
            tabPage_spectrumCalculation.Location = new System.Drawing.Point(4, 64);
            tabPage_spectrumCalculation.Name = "tabPage_spectrumCalculation";
            tabPage_spectrumCalculation.Padding = new System.Windows.Forms.Padding(3);
            tabPage_spectrumCalculation.Size = new System.Drawing.Size(600, 310);
            tabPage_spectrumCalculation.TabIndex = 2;
            tabPage_spectrumCalculation.Text = Resources.TXT_Spectrum;
            tabPage_spectrumCalculation.UseVisualStyleBackColor = true;
            tabPage_spectrumCalculation.ToolTipText = Resources.OSA200_Configuration_SpectrumCalculationTooltip;
            // 
            // settingsPanel_basicSettings
            // 
            settingsPanel_basicSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // settingsPanel_acquisition
            // 
            settingsPanel_acquisition.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // settingsPanel_environment
            // 
            settingsPanel_environment.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // settingsPanel_interferogram
            // 
            settingsPanel_interferogram.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // settingsPanel_spectrumCalculation
            // 
            settingsPanel_spectrumCalculation.Dock = System.Windows.Forms.DockStyle.Fill;
            // 
            // OSADeviceSetupPanel
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tabControl);
            Name = "OSADeviceSetupPanel";
            Size = new System.Drawing.Size(596, 380);
            Load += OSADeviceSetupPanel_Load;
            tabPage_basicSettings.ResumeLayout(false);
            tabPage_basicSettings.PerformLayout();
            tabPage_acquisition.ResumeLayout(false);
            tabPage_acquisition.PerformLayout();
            tabPage_environment.ResumeLayout(false);
            tabPage_environment.PerformLayout();
            tabPage_spectrumCalculation.ResumeLayout(false);
            tabPage_spectrumCalculation.PerformLayout();
            tabControl.ResumeLayout(false);
            ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPage_basicSettings;
        private System.Windows.Forms.TabPage tabPage_acquisition;
        private System.Windows.Forms.TabPage tabPage_environment;
        private System.Windows.Forms.TabPage tabPage_interferogram;
        private System.Windows.Forms.TabPage tabPage_spectrumCalculation;
        private SettingsPanel_BasicOSASettings settingsPanel_basicSettings;
        private SettingsPanel_Acquistion settingsPanel_acquisition;
        private SettingsPanel_Environment settingsPanel_environment;
        private SettingsPanel_InterferogramProcessing settingsPanel_interferogram;
        private SettingsPanel_SpectrumCalculation settingsPanel_spectrumCalculation;
    }
}
