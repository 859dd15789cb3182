/*
 * Shows a two-bar chart comparing an application's CPU and memory scores. The scores are static
 * properties, so all instances share them. Titles, visibility flags and percent texts are
 * recomputed on each read. Bar heights and top margins are computed together on the first read of
 * any of them and then cached. OK navigates back.
 */
using RalveZa.UI.Services;
using Caliburn.Micro;
using System.Windows;
using System;
using RalveZa.UI.Strings;
using RalveZa.UI.Helpers;
using Torritix.Asimov.Logger;

namespace RalveZa.UI.ViewModels
{
    public class AppPerfScoreViewModel : BaseViewModel
    {
        public AppPerfScoreViewModel(IWindowManager windowManager,
        IEventAggregator eventAggregator, IPluginService pluginService)
        : base(windowManager, eventAggregator, pluginService)
        {
            _Logger.Info("Created");
        }

        #region Properties
        public static string ScoreAppName { get; set; }
        public static double CPUScore { get; set; }
        public static double MemoryScore { get; set; }

        public string AppPerfScoreTitle
        {
            get
            {
                return TokenHelper.ReplaceToken(Strings.Resources.AppPerformance_Score_Title, "{%appname%}", ScoreAppName);
            }
        }

        /// <summary>
        /// Only a positive score counts as visible; zero or a negative value does not.
        /// </summary>
        public bool IsCPUVisible
        {
            get
            {
                return CPUScore > 0;
            }
        }

        public bool IsMemoryVisible
        {
            get
            {
                return MemoryScore > 0;
            }
        }

        /// <summary>
        /// P0 formats the fraction as a whole percent: 0.256 becomes 26%, with the exact spacing
        /// depending on culture.
        /// </summary>
        public string CpuScorePercent
        {
            get
            {
                return CPUScore.ToString("P0");
            }
        }

        public string MemoryScorePercent
        {
            get
            {
                return MemoryScore.ToString("P0");
            }
        }

        public string CpuScoreStatement
        {
            get
            {
                return TokenHelper.ReplaceToken(Strings.Resources.AppPerformance_Score_JumpCPU, "{%value%}", CpuScorePercent);
            }
        }

        public string MemoryScoreStatement
        {
            get
            {
                return TokenHelper.ReplaceToken(Strings.Resources.AppPerformance_Score_JumpMemory, "{%value%}", MemoryScorePercent);
            }
        }

        /// <summary>
        /// -1 marks a value not yet computed. The first getter that sees it fills all four cached
        /// values, so later changes to the static scores do not reach this instance.
        /// </summary>
        public int CpuHeight
        {
            get
            {
                if (_cpuHeight == -1)
                {
                    ComputeHeightsAndMargins();
                }
                return _cpuHeight;
            }
        }

        public int MemoryHeight
        {
            get
            {
                if (_memoryHeight == -1)
                {
                    ComputeHeightsAndMargins();
                }
                return _memoryHeight;
            }
        }

        public Thickness CpuMargin
        {
            get
            {
                if (_cpuMarginTop == -1)
                {
                    ComputeHeightsAndMargins();
                }
                return new Thickness(0, _cpuMarginTop, 0, 0);
            }
        }

        public Thickness MemoryMargin
        {
            get
            {
                if (_memoryMarginTop == -1)
                {
                    ComputeHeightsAndMargins();
                }
                // The left margin of 365 places the memory bar to the right of the CPU bar, which
                // starts at 0.
                return new Thickness(365, _memoryMarginTop, 0, 0);
            }
        }

        /// <summary>
        /// The larger positive score gets TALL_BAR_HEIGHT and the other is scaled by the ratio,
        /// truncated to int. A score at or below zero gets height 0. Ties take the CPU branch, so
        /// two equal positive scores both get 160. Example: CPU 0.5 and memory 0.2 give heights 160
        /// and 64 and top margins 40 and 136, so both bars end at the chart's bottom edge of 200.
        /// </summary>
        private void ComputeHeightsAndMargins()
        {
            if (CPUScore >= MemoryScore)
            {
                if (CPUScore <= 0)
                {
                    _cpuHeight = 0;
                    _memoryHeight = 0;
                }
                else
                {
                    _cpuHeight = TALL_BAR_HEIGHT;
                    if (MemoryScore <= 0)
                    {
                        _memoryHeight = 0;
                    }
                    else
                    {
                        _memoryHeight = (int)(TALL_BAR_HEIGHT / CPUScore * MemoryScore);
                    }
                }
            }
            else
            {
                if (MemoryScore <= 0)
                {
                    _memoryHeight = 0;
                    _cpuHeight = 0;
                }
                else
                {
                    _memoryHeight = TALL_BAR_HEIGHT;
                    if (CPUScore <= 0)
                    {
                        _cpuHeight = 0;
                    }
                    else
                    {
                        _cpuHeight = (int)(TALL_BAR_HEIGHT / MemoryScore * CPUScore);
                    }
                }
            }

            _cpuMarginTop = CHART_HEIGHT - _cpuHeight;
            _memoryMarginTop = CHART_HEIGHT - _memoryHeight;

            _Logger.Info(String.Format("cpu: {0} memory: {1}", _cpuHeight, _memoryHeight));
        }
        #endregion

        /// <summary>
        /// Publishes DisableCaptionBar once base activation has run.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            _Logger.Info("OnActivate");

            _eventAggregator.PublishOnUIThread(Constants.DisableCaptionBar);
        }

        public void OKClicked(object sender, EventArgs e)
        {
            _Logger.Info("Ok clicked");
            var navigation = IoC.Get<IActiveItemNavigationService>();
            navigation?.GoBack();
        }


        #region Member Variables

        /// <summary>
        /// Chart height and maximum bar height in layout units; the tallest bar therefore starts 40
        /// units below the chart top.
        /// </summary>
        private const int CHART_HEIGHT = 200;
        private const int TALL_BAR_HEIGHT = 160;
        private int _cpuHeight = -1;
        private int _memoryHeight = -1;
        private int _cpuMarginTop = -1;
        private int _memoryMarginTop = -1;

        private static readonly ILog _Logger = LogManager.GetLogger(typeof(AppPerfScoreViewModel));
        #endregion
    }
}
