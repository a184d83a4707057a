/*
 * Shows the trains for both legs of a route with a transfer station: start to transfer station in
 * grid One, transfer station to end in grid Two. On each Loaded the page reads the three stations
 * from the query string, clears both grids, adds the two headings on the first Loaded only, and
 * posts a request. The completion handler splits the response at its first '!' into the two legs
 * and parses each with RailwayClass into a flat list. It then builds one grid row per train, each
 * holding a train-number link to the NumDetail page and four text cells.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using PhoneApp5.TypeHandle;

namespace PhoneApp5
{
    public partial class zDetail : PhoneApplicationPage
    {
        /// <summary>
        /// Filled from the query string on every Loaded; GetData and the headings read them.
        /// </summary>
        private string start="", zhong="", end="";
        /// <summary>
        /// Keeps the headings from being added twice, because the grid clearing does not reach
        /// them.
        /// </summary>
        private bool headShown;

        public zDetail()
        {
            InitializeComponent();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // All three keys must be present; the QueryString indexer throws for a missing one.
            start = NavigationContext.QueryString["start"];
            zhong = NavigationContext.QueryString["zhong"];
            end = NavigationContext.QueryString["end"];

            // Rows and cells are only ever appended, so both grids are emptied here; otherwise a
            // second Loaded, for example after returning from NumDetail, would stack a second copy
            // of the results.
            One.Children.Clear();
            One.RowDefinitions.Clear();
            Two.Children.Clear();
            Two.RowDefinitions.Clear();

            // The headings are added to LayoutRoot, not to One or Two, so they are not cleared by
            // the lines above; they are added on the first Loaded only.
            if (!headShown)
                HeadTxtShow(start, zhong, end);
            headShown = true;

            GetData();
        }

        public void GetData()
        {
            RailwayClass railway = new RailwayClass();
            // The posted body includes the current time, so it differs from call to call.
            string cache = "&Cache=" + DateTime.Now;
            Uri link = railway.GetLink(start, zhong, end);
           
            WebClient detailClient = new WebClient();
            // The response is decoded as UTF-8 and the body is sent as form data; the result
            // reaches CardInfoUp_Completed on completion.
            detailClient.Encoding = System.Text.Encoding.UTF8;
            detailClient.Headers[System.Net.HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            detailClient.UploadStringAsync(link, cache);
            detailClient.UploadStringCompleted += new UploadStringCompletedEventHandler(CardInfoUp_Completed);
        }

        /// <summary>
        /// Reads the list six entries per train: number, type, two times joined by a newline into
        /// one cell, then UseTime and lucheng. Count / 6 drops any leftover entries; for example 13
        /// entries give two rows and the last entry is ignored. i doubles as the grid row, starting
        /// at 0.
        /// </summary>
        public void StartToZhongBind(IList<string> list)
        {
            for (int i = 0; i < list.Count / 6; i++)
            {
                string num = list[i * 6];
                string type = list[i * 6 + 1];
                string time = list[i * 6 + 2] + "\n" + list[i * 6 + 3];
                string useTime = list[i * 6 + 4];
                string lucheng = list[i * 6 + 5];
                Start_Zhong(num, type, time, useTime, lucheng, i);
            }
        }

        /// <summary>
        /// Adds one RowDefinition, then five cells in columns 0 to 4 of that row. row must match
        /// the number of rows already added, which holds because the grid was cleared before
        /// binding.
        /// </summary>
        public void Start_Zhong(string Num, string Type, string Time, string UseTime, string lucheng, int row)
        {
            RowDefinition rd = new RowDefinition();
            One.RowDefinitions.Add(rd);

            HyperlinkButton numButton = new HyperlinkButton();
            numButton.Content = Num;
            numButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            numButton.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // Num goes into the query string without encoding.
            numButton.NavigateUri = new Uri("/NumDetail.xaml?Num=" + Num, UriKind.Relative);
            numButton.FontSize = 20;
            numButton.SetValue(Grid.RowProperty, row);
            numButton.SetValue(Grid.ColumnProperty, 0);
            One.Children.Add(numButton);

            TextBlock typeTxb = new TextBlock();
            typeTxb.Text = Type;
            typeTxb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            typeTxb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            typeTxb.TextAlignment = TextAlignment.Left;
            typeTxb.SetValue(Grid.RowProperty, row);
            typeTxb.SetValue(Grid.ColumnProperty, 1);
            One.Children.Add(typeTxb);

            TextBlock timeTxb = new TextBlock();
            timeTxb.Text = Time;
            timeTxb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            timeTxb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            timeTxb.TextAlignment = TextAlignment.Left;
            timeTxb.SetValue(Grid.RowProperty, row);
            timeTxb.SetValue(Grid.ColumnProperty, 2);
            One.Children.Add(timeTxb);

            TextBlock useTimeTxb = new TextBlock();
            useTimeTxb.Text = UseTime;
            useTimeTxb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            useTimeTxb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            useTimeTxb.TextAlignment = TextAlignment.Left;
            useTimeTxb.SetValue(Grid.RowProperty, row);
            useTimeTxb.SetValue(Grid.ColumnProperty, 3);
            One.Children.Add(useTimeTxb);

            TextBlock luchengTxb = new TextBlock();
            luchengTxb.Text = lucheng;
            luchengTxb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            luchengTxb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            luchengTxb.TextAlignment = TextAlignment.Left;
            luchengTxb.SetValue(Grid.RowProperty, row);
            luchengTxb.SetValue(Grid.ColumnProperty, 4);
            One.Children.Add(luchengTxb);
        }

        /// <summary>
        /// Same six-field layout as StartToZhongBind, filling grid Two.
        /// </summary>
        public void ZhongToEndBind(IList<string> list)
        {
            for (int i = 0; i < list.Count / 6; i++)
            {
                string num = list[i * 6];
                string type = list[i * 6 + 1];
                string time = list[i * 6 + 2] + "\n" + list[i * 6 + 3];
                string useTime = list[i * 6 + 4];
                string lucheng = list[i * 6 + 5];
                Zhong_End(num, type, time, useTime, lucheng, i);
            }
        }

        /// <summary>
        /// Mirror of Start_Zhong for grid Two; a layout change must be made in both methods.
        /// </summary>
        public void Zhong_End(string Num, string Type, string Time, string UseTime, string lucheng, int row)
        {
            RowDefinition rd = new RowDefinition();
            Two.RowDefinitions.Add(rd);

            HyperlinkButton numButton = new HyperlinkButton();
            numButton.Content = Num;
            numButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            numButton.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            numButton.NavigateUri = new Uri("/NumDetail.xaml?Num=" + Num, UriKind.Relative);
            numButton.FontSize = 20;
            numButton.SetValue(Grid.RowProperty, row);
            numButton.SetValue(Grid.ColumnProperty, 0);
            Two.Children.Add(numButton);

            TextBlock typeTxb = new TextBlock();
            typeTxb.Text = Type;
            typeTxb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            typeTxb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            typeTxb.TextAlignment = TextAlignment.Left;
            typeTxb.SetValue(Grid.RowProperty, row);
            typeTxb.SetValue(Grid.ColumnProperty, 1);
            Two.Children.Add(typeTxb);

            TextBlock timeTxb = new TextBlock();
            timeTxb.Text = Time;
            timeTxb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            timeTxb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            timeTxb.TextAlignment = TextAlignment.Left;
            timeTxb.SetValue(Grid.RowProperty, row);
            timeTxb.SetValue(Grid.ColumnProperty, 2);
            Two.Children.Add(timeTxb);

            TextBlock useTimeTxb = new TextBlock();
            useTimeTxb.Text = UseTime;
            useTimeTxb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            useTimeTxb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            useTimeTxb.TextAlignment = TextAlignment.Left;
            useTimeTxb.SetValue(Grid.RowProperty, row);
            useTimeTxb.SetValue(Grid.ColumnProperty, 3);
            Two.Children.Add(useTimeTxb);

            TextBlock luchengTxb = new TextBlock();
            luchengTxb.Text = lucheng;
            luchengTxb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            luchengTxb.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            luchengTxb.TextAlignment = TextAlignment.Left;
            luchengTxb.SetValue(Grid.RowProperty, row);
            luchengTxb.SetValue(Grid.ColumnProperty, 4);
            Two.Children.Add(luchengTxb);
        }

        /// <summary>
        /// Example response "A|B|!C|D|": the first leg becomes "A|B|", and the rest "!C|D|" becomes
        /// "C|D|" after the '!' is removed.
        /// </summary>
        private void CardInfoUp_Completed(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                RailwayClass railway = new RailwayClass();
                string str = e.Result;
                
                string startToZhong = railway.StartToZhong(str);
                // Cutting the first-leg text off the front leaves the separator and the second leg.
                str = str.Substring(startToZhong.Length);
                railway.ZhongZhuanDetailBind(startToZhong);
                // zhonginfo keeps this leg's list, because the next ZhongZhuanDetailBind call
                // assigns a new list instead of clearing this one.
                IList<string> zhonginfo = railway.RailInfo;
                StartToZhongBind(zhonginfo);

                // Removes every '!', not just the separator.
                str=str.Replace("!", null);
                railway.ZhongZhuanDetailBind(str);
                IList<string> endinfo = railway.RailInfo;
                ZhongToEndBind(endinfo);
            }
            else
            {
                // On a failed request both grids stay empty and only this message is shown.
                MessageBox.Show("此操作出现错误！");
            }
        }

        /// <summary>
        /// Both headings go into LayoutRoot at rows 0 and 3, outside One and Two.
        /// </summary>
        private void HeadTxtShow(string _start, string _zhong, string _end)
        {
            TextBlock head = new TextBlock();
            head.Text = _start + " 到 " + _zhong + " 如下:";
            head.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            head.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            head.TextAlignment = TextAlignment.Left;
            head.SetValue(Grid.RowProperty, 0);
            LayoutRoot.Children.Add(head);

            TextBlock endHead = new TextBlock();
            endHead.Text = _zhong + " 到 " + _end + " 如下:";
            endHead.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            endHead.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            endHead.TextAlignment = TextAlignment.Left; 
            endHead.SetValue(Grid.RowProperty,3);
            LayoutRoot.Children.Add(endHead);
        }
    }
}
