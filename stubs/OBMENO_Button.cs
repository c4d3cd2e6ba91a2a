// Stand-in for the maker's library obmeno.WPF.OBMENO_Button, which is not available here: the
// selected mark of a button, shown as a red frame.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace obmeno.WPF.OBMENO_Button
{
  public static class ButtonSelection
  {
    private static readonly DependencyProperty IsSelectedProperty =
      DependencyProperty.RegisterAttached("IsSelected", typeof(bool), typeof(ButtonSelection));

    public static void SetIsSelected(this Button button, bool isSelected)
    {
      button.SetValue(IsSelectedProperty, isSelected);
      if (isSelected)
      {
        button.BorderBrush = Brushes.Red;
        button.BorderThickness = new Thickness(3);
      }
      else
      {
        button.ClearValue(Control.BorderBrushProperty);
        button.ClearValue(Control.BorderThicknessProperty);
      }
    }

    public static bool GetIsSelected(this Button button)
    {
      return (bool)button.GetValue(IsSelectedProperty);
    }
  }
}
