/*
 * Fetches detail rows for the value passed in the page's "Num" query-string parameter and lays
 * them out in the searchResult grid. On load the page empties the grid, posts to a web endpoint
 * with that value in the URL, and returns at once. When the response arrives, a
 * TypeHandle.RailwayClass takes the response text and its RailInfo list is read in groups of six
 * strings. Each group becomes one grid row of six centered text blocks, one per column 0 to 5.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization.Json;
using System.IO.IsolatedStorage;

namespace PhoneApp5
{
    public partial class NumDetail : PhoneApplicationPage
    {
        public NumDetail()
        {
            InitializeComponent();
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Rows and children are both cleared, so a repeated Loaded event starts from an empty
            // grid instead of stacking a second set of rows under the first.
            searchResult.RowDefinitions.Clear();
            searchResult.Children.Clear();

            // The posted body carries the current time as text, so it differs on every load.
            string cache = "&Cache=" + DateTime.Now;
            // The query-string indexer throws KeyNotFoundException when the page is opened without
            // a "Num" parameter.
            string num = NavigationContext.QueryString["Num"];

            Checi.Text = num + " 详细信息";
            Uri InterAddress = new Uri("http://trains.example/NumInfo.aspx?checi=" + num);
            WebClient InterConn = new WebClient();
            InterConn.Encoding = Encoding.UTF8;
            InterConn.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            InterConn.UploadStringAsync(InterAddress, cache);
            InterConn.UploadStringCompleted += new UploadStringCompletedEventHandler(CardInfoUp_Completed);
        }

        /// <summary>
        /// Appends one RowDefinition and places six TextBlocks at the given row index. The caller
        /// must pass rows in order starting at 0, because each call adds exactly one row definition
        /// and the index must already exist for the cells to land there.
        /// </summary>
        private void DataBind(string Number, string Name, string DaoTime, string KaiTime, string TotalTime, string lucheng, int row) {
            RowDefinition rowDef = new RowDefinition();
            searchResult.RowDefinitions.Add(rowDef);

            TextBlock tb1 = new TextBlock();
            tb1.Text = Number;
            tb1.VerticalAlignment = VerticalAlignment.Center;
            tb1.HorizontalAlignment = HorizontalAlignment.Center;
            tb1.SetValue(Grid.ColumnProperty, 0);
            tb1.SetValue(Grid.RowProperty, row);
            this.searchResult.Children.Add(tb1);


            TextBlock tb2 = new TextBlock();
            tb2.Text = Name;
            tb2.VerticalAlignment = VerticalAlignment.Center;
            tb2.HorizontalAlignment = HorizontalAlignment.Center;
            tb2.SetValue(Grid.ColumnProperty, 1);
            tb2.SetValue(Grid.RowProperty, row);
            this.searchResult.Children.Add(tb2);


            TextBlock tb3 = new TextBlock();
            tb3.Text = DaoTime;
            tb3.VerticalAlignment = VerticalAlignment.Center;
            tb3.HorizontalAlignment = HorizontalAlignment.Center;
            tb3.SetValue(Grid.ColumnProperty, 2);
            tb3.SetValue(Grid.RowProperty, row);
            this.searchResult.Children.Add(tb3);


            TextBlock tb4 = new TextBlock();
            tb4.Text = KaiTime;
            tb4.VerticalAlignment = VerticalAlignment.Center;
            tb4.HorizontalAlignment = HorizontalAlignment.Center;
            tb4.SetValue(Grid.ColumnProperty, 3);
            tb4.SetValue(Grid.RowProperty, row);
            this.searchResult.Children.Add(tb4);


            TextBlock tb5 = new TextBlock();
            tb5.Text = TotalTime;
            tb5.VerticalAlignment = VerticalAlignment.Center;
            tb5.HorizontalAlignment = HorizontalAlignment.Center;
            tb5.SetValue(Grid.ColumnProperty, 4);
            tb5.SetValue(Grid.RowProperty, row);
            this.searchResult.Children.Add(tb5);


            TextBlock tb6 = new TextBlock();
            tb6.Text = lucheng;
            tb6.VerticalAlignment = VerticalAlignment.Center;
            tb6.HorizontalAlignment = HorizontalAlignment.Center;
            tb6.SetValue(Grid.ColumnProperty, 5);
            tb6.SetValue(Grid.RowProperty, row);
            this.searchResult.Children.Add(tb6);
        }

        private void ListForData(IList<string> list)
        {
            // Integer division drops any incomplete trailing group: 20 strings give 3 rows and the
            // last 2 strings are ignored.
            int j = list.Count / 6;
            for (int i = 0; i < j; i++)
            {
                // Row i reads indices 6i through 6i+5, so row 2 reads items 12 to 17.
                string Number = list[i * 6];
                string Name = list[i * 6 + 1];
                string DaoTime = list[i * 6 + 2];
                string KaiTime = list[i * 6 + 3];
                string TotalTime = list[i * 6 + 4];
                string lucheng = list[i * 6 + 5];
                DataBind(Number, Name, DaoTime, KaiTime, TotalTime, lucheng, i);
            }
        }

        /// <summary>
        /// Runs when the asynchronous post finishes. e.Result is read only when Error is null,
        /// because reading Result after a failed request throws.
        /// </summary>
        void CardInfoUp_Completed(object sender, UploadStringCompletedEventArgs e)
        {
            // On a failed request nothing is added, and the error is shown over the empty grid.
            if (e.Error == null)
            {
                TypeHandle.RailwayClass rc = new TypeHandle.RailwayClass();
                // CheCiDetail is given the raw response text, and RailInfo is read only after this
                // call returns.
                rc.CheCiDetail(e.Result);
                ListForData(rc.RailInfo);
            }
            else
            {
                MessageBox.Show("此操作出现错误！");
            }
        }
    }
}
