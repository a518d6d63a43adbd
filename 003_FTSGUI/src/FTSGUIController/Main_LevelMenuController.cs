/*
 * Keeps the level menu in step with the display. Registering a display builds a y-range selector
 * controller over the view's min and max buttons, option selector, unit label and settings, and
 * wires the get-from-markers button to it. Each refresh updates that selector and enables the
 * button only when both level markers are on.
 */
using System;


namespace FTSGUIController
{



	 class Main_LevelMenuController : SubMenuController
	{
		private RalleLin.SoftwareSettings m_settings;
		private MainMenuYRangeSelectorController m_yRangeController;


		public Main_LevelMenuController( FTSUserInterface.Services.ISoftwareStateManager curState, RalleLin.SoftwareSettings settings, FTSUserInterface.Services.IButtonStateManager buttonStateManager) :
			base( curState,buttonStateManager )
		{
			m_settings =  settings;
		}


		/// <summary>
		/// Must run before UpdateMenuItems, which calls m_yRangeController without a null check.
		/// </summary>
		public override void RegisterDisplay( RalleLin.IDisplay display )
		{
			m_display =  display;

			FTSGUI.MainMenuSystem m_view = this.m_view;
			{
				var x = new MainMenuYRangeSelectorController(); 
				m_yRangeController =  x;
                x.RegisterYMinAndMaxButtons(m_view.tsbYMin, m_view.tsbYMax);
				x.RegisterOptionSelector(m_view.cbYRangeOption);
				x.RegisterUnitLabel(m_view.refLevelUnitLabel);
				x.RegisterSettings(m_settings);
				x.RegisterDisplay(m_display);
			}
			
			m_view.tsbGetYRangeFromMarkers.Click +=  new EventHandler(m_yRangeController.SetDisplayRangeToLevelMarkerRange);

            System.GC.KeepAlive( this );
		}

		protected override void UpdateMenuItems()
		{
			m_yRangeController.Update();

            byte bothMarkersEnabled;
            // Example: marker 0 on and marker 1 off gives 0, so the button is disabled.
            if (m_display.LevelMarkers().GetMarker(0).IsEnabled && m_display.LevelMarkers().GetMarker(1).IsEnabled)
            {
                bothMarkersEnabled = 1;
            }
            else
            {
                bothMarkersEnabled = 0;
            }
            this.m_view.tsbGetYRangeFromMarkers.Enabled = bothMarkersEnabled != 0;
			System.GC.KeepAlive( this );
		}
	}
}
