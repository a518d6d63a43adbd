/*
 * Adds a statistics panel to displayed analysis view models, shown only when the user wants it and
 * it fits on screen. The user's choice is stored in the analysis options and read back in
 * UpdateOptions. Any change to either input raises a change notification for ShowStatistics, so
 * bindings recompute the combined value. Commands for clearing the statistics and toggling
 * visibility route to private helpers.
 */
using System.Windows.Input;

using RalleLin;
using RalleLin.Analysis;

namespace FTSUserInterface.Analysis
{
    internal abstract class DisplayedAnalysisWithStatisticsViewModelBase : DisplayedAnalysisViewModelBase, IViewModelWithStatistics
    {
        protected DisplayedAnalysisWithStatisticsViewModelBase(IAnalysisTitleBar titleBar, SoftwareSettings settings, bool allowTimeSeriesTracking, bool allowSetupPanel)
            : base(titleBar, settings, allowTimeSeriesTracking, allowSetupPanel)
        {
            // Both flags start true, so statistics show until the options or the layout say
            // otherwise.
            _statisticsFitsOnScreen = true;
            _userShowStatistics = true;
        }

        /// <summary>
        /// This string is both the options key for the user's choice and the property name notified
        /// on every change, so it has to match the ShowStatistics property.
        /// </summary>
        protected static readonly string _ShowStatistics = "ShowStatistics";

        private bool _userShowStatistics;
        private bool _statisticsFitsOnScreen;


        public override void UpdateOptions()
        {
            if (Options != null)
            {
                // The current field value is the default, so a missing option leaves the choice as
                // it is. Going through the property setter stores and notifies only if the value
                // differs.
                UserChooseToShowStatistics = Options.GetBooleanValue(_ShowStatistics, _userShowStatistics);
            }
        }

        public ICommand ClearStatistics
        {
            get
            {
                // A new command is built on each get. It clears whatever Statistics object is
                // current when it runs.
                return new RelayCommand(ClearPowerStatics);
            }
        }

        public ICommand ToggleShowStatistics
        {
            get
            {
                return new RelayCommand(ToggleStatisticsVisibility);
            }
        }

        public AnalysisStatistics Statistics { get; protected set; }

        public bool ShowStatistics
        {
            get
            {
                // Example: the user chose true but the panel does not fit, so this returns false.
                // The stored choice stays true, and the panel shows again once it fits.
                return UserChooseToShowStatistics && StatisticsFitsOnScreen;
            }

            set
            {
                UserChooseToShowStatistics = value;
                NotifyPropertyChanged(_ShowStatistics);
            }
        }

        public bool UserChooseToShowStatistics
        {
            get
            {
                return _userShowStatistics;
            }

            set
            {
                // The guard keeps repeated equal assignments from writing the option and raising
                // notifications.
                if (_userShowStatistics != value)
                {
                    _userShowStatistics = value;

                    if (Options != null)
                    {
                        Options.UpdateParameter(_ShowStatistics, value, false);
                    }

                    NotifyPropertyChanged(_ShowStatistics);
                }
            }
        }

        public bool StatisticsFitsOnScreen
        {
            get
            {
                return _statisticsFitsOnScreen;
            }

            set
            {
                _statisticsFitsOnScreen = value;
                // This notifies ShowStatistics rather than this property, because bindings read
                // the combined value. It is raised even when the value is unchanged.
                NotifyPropertyChanged(_ShowStatistics);
            }
        }

        private void ClearPowerStatics()
        {
            Statistics.Clear();
        }

        private void ToggleStatisticsVisibility()
        {
            UserChooseToShowStatistics = !UserChooseToShowStatistics;
        }
    }
}
