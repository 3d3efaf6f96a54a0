/*
 * A WPF user control that shows password strength as six segment bars and a hint line, all driven
 * by one double `Progress` dependency property. Setting `Progress` runs
 * `OnProgressPropertyChanged`, which hands the new value to `UpdateProgressBar`. That method picks
 * one of four bands (zero, below 0.4, below 0.8, 0.8 and up) and repaints every segment's
 * `BrushColor` plus the hint text and its colour. The segment and hint elements are named in the
 * XAML and created by `InitializeComponent`.
 */
using actgui.UI.Icons;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace actgui.UI.Controls
{
    /// <summary>
    /// PasswordStrengthControl.xaml 的交互逻辑
    /// </summary>
    public partial class PasswordStrengthControl : UserControl
    {
        /// <summary>
        /// The default is 0.0, and WPF runs the callback only when the value actually changes. A
        /// fresh control therefore keeps the look its XAML gives until a value other than 0 is set.
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
    DependencyProperty.Register(nameof(Progress), typeof(double), typeof(PasswordStrengthControl), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.None, OnProgressPropertyChanged));

        public double Progress
        {
            get => (double)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }
        public PasswordStrengthControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Static callback shared by all instances, so the owning control is recovered by casting
        /// `d`.
        /// </summary>
        private static void OnProgressPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (PasswordStrengthControl)d;
            // A null new value is treated as 0, which takes the clearing branch below.
            if (e.NewValue != null)
            {
                var val = (double)e.NewValue;
                UpdateProgressBar(control, val);
            }
            else
                UpdateProgressBar(control, 0);
        }
        /// <summary>
        /// Each band sets all six segments, so no colour is left over from an earlier band. For
        /// example, 0.5 falls in the third branch: the first four segments get the 191,159,0 brush,
        /// the last two go grey, and the hint reads "Medium Password".
        /// </summary>
        private static void UpdateProgressBar(PasswordStrengthControl targetControl, double newValue)
        {
            // Exactly zero greys out every segment and empties the hint. The hint's `Foreground`
            // is left unchanged, since no text shows.
            if(newValue == 0)
            {
                targetControl.ProgressBar1to20.BrushColor = new SolidColorBrush(Color.FromArgb(255, 179,179,179));
                targetControl.ProgressBar21to40.BrushColor = new SolidColorBrush(Color.FromArgb(255, 179,179,179));
                targetControl.ProgressBar41to60.BrushColor = new SolidColorBrush(Color.FromArgb(255, 179,179,179));
                targetControl.ProgressBar61to80.BrushColor = new SolidColorBrush(Color.FromArgb(255, 179,179,179));
                targetControl.ProgressBar81to99.BrushColor = new SolidColorBrush(Color.FromArgb(255, 179,179,179));
                targetControl.ProgressBar100.BrushColor = new SolidColorBrush(Color.FromArgb(255, 179,179,179));
                targetControl.HintTextBlock.Text = "";
            }
            else if (newValue > 0 && newValue < 0.4)
            {
                targetControl.ProgressBar1to20.BrushColor = new SolidColorBrush(Color.FromArgb(255, 180, 45, 24));
                targetControl.ProgressBar21to40.BrushColor = new SolidColorBrush(Color.FromArgb(255, 180, 45, 24));
                targetControl.ProgressBar41to60.BrushColor = new SolidColorBrush(Color.FromArgb(255, 179, 179, 179));
                targetControl.ProgressBar61to80.BrushColor = new SolidColorBrush(Color.FromArgb(255, 179, 179, 179));
                targetControl.ProgressBar81to99.BrushColor = new SolidColorBrush(Color.FromArgb(255, 179, 179, 179));
                targetControl.ProgressBar100.BrushColor = new SolidColorBrush(Color.FromArgb(255, 179, 179, 179));
                targetControl.HintTextBlock.Text = "Weak Password";
                targetControl.HintTextBlock.Foreground = new SolidColorBrush(Color.FromArgb(255, 180, 45, 24));
            }
            else if (newValue >= 0.4 && newValue < 0.8)
            {
                targetControl.ProgressBar1to20.BrushColor = new SolidColorBrush(Color.FromArgb(255, 191, 159, 0));
                targetControl.ProgressBar21to40.BrushColor = new SolidColorBrush(Color.FromArgb(255, 191, 159, 0));
                targetControl.ProgressBar41to60.BrushColor = new SolidColorBrush(Color.FromArgb(255, 191, 159, 0));
                targetControl.ProgressBar61to80.BrushColor = new SolidColorBrush(Color.FromArgb(255, 191, 159, 0));
                targetControl.ProgressBar81to99.BrushColor = new SolidColorBrush(Color.FromArgb(255, 179, 179, 179));
                targetControl.ProgressBar100.BrushColor = new SolidColorBrush(Color.FromArgb(255, 179, 179, 179));
                targetControl.HintTextBlock.Text = "Medium Password";
                targetControl.HintTextBlock.Foreground = new SolidColorBrush(Color.FromArgb(255, 191, 159, 0));
            }
            else if (newValue >= 0.8)
            {
                targetControl.ProgressBar1to20.BrushColor = new SolidColorBrush(Color.FromArgb(255, 26, 130, 28));
                targetControl.ProgressBar21to40.BrushColor = new SolidColorBrush(Color.FromArgb(255, 26, 130, 28));
                targetControl.ProgressBar41to60.BrushColor = new SolidColorBrush(Color.FromArgb(255, 26, 130, 28));
                targetControl.ProgressBar61to80.BrushColor = new SolidColorBrush(Color.FromArgb(255, 26, 130, 28));
                targetControl.ProgressBar81to99.BrushColor = new SolidColorBrush(Color.FromArgb(255, 26, 130, 28));
                targetControl.ProgressBar100.BrushColor = new SolidColorBrush(Color.FromArgb(255, 26, 130, 28));
                targetControl.HintTextBlock.Text = "Strong Password";
                targetControl.HintTextBlock.Foreground = new SolidColorBrush(Color.FromArgb(255, 26, 130, 28));
            }
        }
    }
}
