/*
 * Swaps the railway ticket image while it is pressed and opens the ticket page on release. Press
 * shows one picture; release or the pointer leaving shows the other. Only release navigates, so a
 * press that slides off the image returns to the normal picture without leaving the page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;

namespace PhoneApp5
{
    public partial class MainPage : PhoneApplicationPage
    {
        // 构造函数
        public MainPage()
        {
            InitializeComponent();
        }

        private void RailwayTicket_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A new BitmapImage is built on each press; the packed URI points into this assembly's
            // Image folder.
            BitmapImage BiImgDown = new BitmapImage(new Uri("/PhoneApp5;component/Image/RailwayTicket.jpg", UriKind.Relative));
            RailwayTicket.Source = BiImgDown;
        }

        private void RailwayTicket_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            BitmapImage BiImgUp = new BitmapImage(new Uri("/PhoneApp5;component/Image/RailwayTicket1.jpg", UriKind.Relative));
            RailwayTicket.Source = BiImgUp;
            // Navigation comes after the image reset, so the normal picture is in place if the
            // user comes back.
            NavigationService.Navigate(new Uri("/RailwayTicket.xaml", UriKind.Relative));
        }

        private void RailwayTicket_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving restores the same picture as release but does not navigate.
            BitmapImage BiImgUp = new BitmapImage(new Uri("/PhoneApp5;component/Image/RailwayTicket1.jpg", UriKind.Relative));
            RailwayTicket.Source = BiImgUp;
        }
    }
}
