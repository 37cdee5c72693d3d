/*
 * Code-behind for a Border-derived control whose content is declared in XAML.
 */
#nullable enable
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using DorraNor.ViewModels;

namespace DorraNor.Controls {
    public partial class BusyBinding : Border {
        public BusyBinding() {
            // Loads the XAML-declared content; skipping this leaves the border without it.
            InitializeComponent();
        }
    }
}
