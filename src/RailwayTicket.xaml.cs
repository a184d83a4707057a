/*
 * Looks up trains between two stations typed by the user and lays the answer out as a table under
 * a separate header grid. A submit handler checks the inputs, clears the old table and shows a
 * waiting message; a web request then posts to an address built by RailwayClass. The completion
 * handler looks for a '!' in the reply to choose one of two layouts: a direct-train layout with
 * five strings per row or a transfer layout with eight strings per row. For either layout it first
 * builds matching columns in Params and searchResult, then parses the reply and adds one grid row
 * per record. The msg field is shared across these steps: it is created on submit, then either
 * reset on success or turned into a no-result notice.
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
    public partial class RailwayTicket : PhoneApplicationPage
    {
        /// <summary>
        /// Created anew by submit_Click before each request and read later by noZhong and Zhong.
        /// GridNoZhong and GridZhong clear searchResult's children, which removes msg from the
        /// grid, so the no-result branches must add it back.
        /// </summary>
        private TextBlock msg;
        public RailwayTicket()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Whitespace-only input counts as empty because of Trim, so "   " is rejected with a
        /// dialog and no request is sent. Otherwise the previous table is wiped and a waiting line
        /// is shown before the request starts.
        /// </summary>
        private void submit_Click(object sender, RoutedEventArgs e)
        {
            
            if (startPoint.Text.Trim() == "" || endPoint.Text.Trim() == "")
            {
                MessageBox.Show("出发站点和到达站点不能为空,请重新填写！", "错误提示：", MessageBoxButton.OK);
                return;
            }
            // Rows, columns and children all go, so no cell from an earlier search stays visible
            // behind the waiting text.
            this.searchResult.Children.Clear();
            this.searchResult.RowDefinitions.Clear();
            this.searchResult.ColumnDefinitions.Clear();
            msg = new TextBlock();
            msg.FontSize = 30;
            msg.Margin = new Thickness(100, 225, 0, 0);
            msg.Text = "正在查询,请稍等..........";
            this.searchResult.Children.Add(msg);
            // The untrimmed text is passed on. The table is built later, when the asynchronous
            // reply reaches CardInfoUp_Completed, not when this call returns.
            this.GetData(startPoint.Text, endPoint.Text);
            
        }

        /// <summary>
        /// Posts a form-encoded body to the URL from RailwayClass.GetLink and decodes the reply as
        /// UTF-8. The only body content is a Cache value.
        /// </summary>
        public void GetData(string start, string end)
        {
            RailwayClass railwayInfo = new RailwayClass();
            // The current time's string form changes from call to call, so each request body
            // differs.
            string sContent = "&Cache=" + DateTime.Now;
            Uri url = railwayInfo.GetLink(start, end);
            WebClient getwc = new WebClient();
            getwc.Encoding = System.Text.Encoding.UTF8;
            getwc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            getwc.UploadStringAsync(url, sContent);
            // CardInfoUp_Completed receives the reply string and chooses the table layout.
            getwc.UploadStringCompleted += new UploadStringCompletedEventHandler(CardInfoUp_Completed);
        }
        
        /// <summary>
        /// Adds one RowDefinition and then fills columns 0 to 3 of that row. Callers must number
        /// rows 0, 1, 2… in call order after clearing RowDefinitions, so that row i exists when its
        /// cells use it. Column 0 is a link to NumDetail.xaml; columns 1 to 3 are plain text.
        /// </summary>
        private void noZhongDataBind(string railtype, string railstart_end, string railfa_dao, string railprice, int row)
        {

            RowDefinition r = new RowDefinition();
            this.searchResult.RowDefinitions.Add(r);

            HyperlinkButton textType = new HyperlinkButton();
            textType.Content = railtype;
            textType.FontSize = 18;
            textType.HorizontalContentAlignment = HorizontalAlignment.Left;
            textType.VerticalContentAlignment = VerticalAlignment.Top;
            textType.SetValue(Grid.RowProperty, row);
            textType.SetValue(Grid.ColumnProperty, 0);
            // railtype must contain a '\n'. Without one, LastIndexOf gives -1 and Remove throws.
            // The button text above keeps the full string; only the query value is cut, so "A\nB"
            // shows both lines but sends Num=A.
            railtype = railtype.Remove(railtype.LastIndexOf('\n'));       //去除最后一个"\n"
            textType.NavigateUri = new Uri("/NumDetail.xaml?Num=" + railtype, UriKind.RelativeOrAbsolute);
            this.searchResult.Children.Add(textType);


            TextBlock textStartend = new TextBlock();
            textStartend.Text = railstart_end;
            textStartend.TextAlignment = TextAlignment.Left;
            textStartend.SetValue(Grid.RowProperty, row);
            textStartend.SetValue(Grid.ColumnProperty, 1);
            this.searchResult.Children.Add(textStartend);

            TextBlock textfadao = new TextBlock();
            textfadao.Text = railfa_dao;
            textfadao.TextAlignment = TextAlignment.Left;
            textfadao.SetValue(Grid.RowProperty, row);
            textfadao.SetValue(Grid.ColumnProperty, 2);
            this.searchResult.Children.Add(textfadao);

            TextBlock textprice = new TextBlock();
            textprice.Text = railprice;
            textprice.TextAlignment = TextAlignment.Left;
            textprice.SetValue(Grid.RowProperty, row);
            textprice.SetValue(Grid.ColumnProperty, 3);
            this.searchResult.Children.Add(textprice);
        }


        /// <summary>
        /// Builds one transfer row: route, distance and duration as centred text in columns 0 to 2,
        /// plus a link in column 3. The link value is prefixed with "/", so it must be an in-app
        /// page path such as "Page.xaml?x=1". As with the direct layout, rows must be added in
        /// order from 0.
        /// </summary>
        private void ZhongDataBind(string sfunction, string slucheng, string stime, string sdetail, string link, int row)
        {
            
            RowDefinition r = new RowDefinition();
            this.searchResult.RowDefinitions.Add(r);

            TextBlock textfunction = new TextBlock();
            textfunction.Text = sfunction;
            textfunction.VerticalAlignment = VerticalAlignment.Center;
            textfunction.HorizontalAlignment = HorizontalAlignment.Center;
            textfunction.TextAlignment = TextAlignment.Left;
            textfunction.SetValue(Grid.RowProperty, row);
            textfunction.SetValue(Grid.ColumnProperty, 0);
            this.searchResult.Children.Add(textfunction);

            TextBlock textlucheng = new TextBlock();
            textlucheng.Text = slucheng;
            textlucheng.VerticalAlignment = VerticalAlignment.Center;
            textlucheng.HorizontalAlignment = HorizontalAlignment.Center;
            textlucheng.SetValue(Grid.ColumnProperty, 1);
            textlucheng.SetValue(Grid.RowProperty, row);
            this.searchResult.Children.Add(textlucheng);

            TextBlock texttime = new TextBlock();
            texttime.Text = stime;
            texttime.VerticalAlignment = VerticalAlignment.Center;
            texttime.HorizontalAlignment = HorizontalAlignment.Center;
            texttime.SetValue(Grid.RowProperty, row);
            texttime.SetValue(Grid.ColumnProperty, 2);
            this.searchResult.Children.Add(texttime);

            HyperlinkButton textDetail = new HyperlinkButton();
            textDetail.Content = sdetail;
            textDetail.VerticalAlignment = VerticalAlignment.Center;
            textDetail.HorizontalAlignment = HorizontalAlignment.Center;
            textDetail.FontSize = 20;
            textDetail.Margin = new Thickness(5, 0, 0, 0);
            textDetail.NavigateUri = new Uri("/" + link, UriKind.RelativeOrAbsolute);
            textDetail.SetValue(Grid.ColumnProperty, 3);
            textDetail.SetValue(Grid.RowProperty, row);
            this.searchResult.Children.Add(textDetail);
        }

        /// <summary>
        /// RailwayClass.TicketInfo returns true when nothing was found. When it returns false,
        /// railway.RailInfo holds a flat list with five strings per train.
        /// </summary>
        private void noZhong(string html, RailwayClass railway)
        {
            bool noResult = railway.TicketInfo(html);
            if (!noResult)
            {
                IList<string> railInfo = railway.RailInfo;
                this.searchResult.RowDefinitions.Clear();
                // Only whole groups count: 12 strings give 12 / 5 = 2 rows, and the last two
                // strings are ignored.
                for (int i = 0; i < railInfo.Count / 5; i++)
                {
                    string type = railInfo[i * 5];
                    string station = railInfo[i * 5 + 1];
                    // Items 2 and 3 are joined on two lines. Following noZhongDataBind's parameter
                    // order, this joined string goes to column 1 and the station string goes to
                    // column 2.
                    string start_end_time = railInfo[i * 5 + 2] + "\n" + railInfo[i * 5 + 3];
                    string price = railInfo[i * 5 + 4];
                    noZhongDataBind(type, start_end_time, station, price, i);
                }
                // GridNoZhong has already removed msg from the grid, so these lines only reset its
                // size and text for the next use.
                msg.Height = 0;
                msg.Margin = new Thickness(0, 0, 0, 0);
                msg.Text = "";
                return;
            }
            // Clearing the columns lets the notice span the whole grid instead of the first star
            // column. The fixed width of 300 and the wrapping keep long station names inside it.
            this.searchResult.ColumnDefinitions.Clear();
            this.searchResult.RowDefinitions.Clear();
            msg.FontSize = 20;
            msg.Margin = new Thickness(0, 225, 0, 0);
            // The station names are read from the text boxes now, so edits made while the request
            // was running appear here.
            msg.Text = "抱歉,没有查询到 " + startPoint.Text + " 至 " + endPoint.Text + " 之间的列车";
            msg.TextWrapping = TextWrapping.Wrap;
            msg.TextAlignment = TextAlignment.Left;
            msg.Width = 300;
            this.searchResult.Children.Add(msg);
        }


        /// <summary>
        /// Rebuilds the header grid Params and the result grid searchResult with the same column
        /// widths, so each header sits above its data. The first column has no width set and takes
        /// the remaining star space; the others are 60, 70 and 180 pixels. Clearing searchResult
        /// here also removes msg and every cell from an earlier search.
        /// </summary>
        private void GridNoZhong()
        {
            this.Params.ColumnDefinitions.Clear();
            this.Params.Children.Clear();
            this.searchResult.ColumnDefinitions.Clear();
            this.searchResult.Children.Clear();

            ColumnDefinition col1 = new ColumnDefinition();
            this.Params.ColumnDefinitions.Add(col1);
            ColumnDefinition col_1 = new ColumnDefinition();
            this.searchResult.ColumnDefinitions.Add(col_1);

            TextBlock textType = new TextBlock();
            textType.Text = "车次/车型";
            textType.VerticalAlignment = VerticalAlignment.Center;
            textType.HorizontalAlignment = HorizontalAlignment.Center;
            textType.SetValue(Grid.ColumnProperty, 0);
            textType.SetValue(Grid.RowProperty, 0);
            textType.TextWrapping = TextWrapping.Wrap;
            this.Params.Children.Add(textType);

            ColumnDefinition col2 = new ColumnDefinition();
            col2.Width = new GridLength(60);
            this.Params.ColumnDefinitions.Add(col2);
            ColumnDefinition col_2 = new ColumnDefinition();
            col_2.Width = new GridLength(60);
            this.searchResult.ColumnDefinitions.Add(col_2);

            TextBlock textStartend = new TextBlock();
            textStartend.Text = "始/发";
            textStartend.VerticalAlignment = VerticalAlignment.Center;
            textStartend.HorizontalAlignment = HorizontalAlignment.Center;
            textStartend.SetValue(Grid.ColumnProperty, 1);
            textStartend.SetValue(Grid.RowProperty, 0);
            this.Params.Children.Add(textStartend);


            ColumnDefinition col3 = new ColumnDefinition();
            col3.Width = new GridLength(70);
            this.Params.ColumnDefinitions.Add(col3);
            ColumnDefinition col_3 = new ColumnDefinition();
            col_3.Width = new GridLength(70);
            this.searchResult.ColumnDefinitions.Add(col_3);

            TextBlock textFadao = new TextBlock();
            textFadao.Text = "发/到";
            textFadao.VerticalAlignment = VerticalAlignment.Center;
            textFadao.HorizontalAlignment = HorizontalAlignment.Center;
            textFadao.SetValue(Grid.ColumnProperty, 2);
            textFadao.SetValue(Grid.RowProperty, 0);
            this.Params.Children.Add(textFadao);


            ColumnDefinition col4 = new ColumnDefinition();
            col4.Width = new GridLength(180);
            this.Params.ColumnDefinitions.Add(col4);
            ColumnDefinition col_4 = new ColumnDefinition();
            col_4.Width = new GridLength(180);
            this.searchResult.ColumnDefinitions.Add(col_4);

            TextBlock textPrice = new TextBlock();
            textPrice.Text = "参考票价";
            textPrice.VerticalAlignment = VerticalAlignment.Center;
            textPrice.HorizontalAlignment = HorizontalAlignment.Center;
            textPrice.SetValue(Grid.ColumnProperty, 3);
            textPrice.SetValue(Grid.RowProperty, 0);
            this.Params.Children.Add(textPrice);
            
        }
        

        /// <summary>
        /// Parses with zTicketInfo, which returns true when nothing was found. On success RailInfo
        /// holds eight strings per record: item 0 is skipped, items 1 to 3 form the route, then
        /// come distance, duration, link text and link target. For example, 17 strings give 17 / 8
        /// = 2 rows.
        /// </summary>
        private void Zhong(string html, RailwayClass railway)
        {
            bool noResult = railway.zTicketInfo(html);        
            if (!noResult)
            {
                IList<string> railInfo = railway.RailInfo;
                this.searchResult.RowDefinitions.Clear();
                for (int i = 0; i < railInfo.Count / 8; i++)
                {
                    string fromstation = railInfo[i * 8 + 1];
                    string midstation = railInfo[i * 8 + 2];
                    string arrivestation = railInfo[i * 8 + 3];
                    string lucheng = railInfo[i * 8 + 4];
                    string time = railInfo[i * 8 + 5];
                    string detail = railInfo[i * 8 + 6];
                    string link = railInfo[i * 8 + 7];
                    // The route goes in column 0, under 方案.
                    ZhongDataBind(fromstation + "\n" + midstation + "\n" + arrivestation, lucheng, time, detail, link, i);
                }
                // msg was removed from the grid by GridZhong, so this only resets it.
                msg.Height = 0;
                msg.Margin = new Thickness(0, 0, 0, 0);
                msg.Text = "";
                return;
            }
            // The notice names no stations, unlike the direct-train one.
            this.searchResult.ColumnDefinitions.Clear();
            this.searchResult.RowDefinitions.Clear();
            msg.FontSize = 20;
            msg.Margin = new Thickness(0, 225, 0, 0);
            msg.Text = "抱歉,暂无此路线的列车信息";
            msg.TextWrapping = TextWrapping.Wrap;
            msg.TextAlignment = TextAlignment.Left;
            msg.Width = 300;
            this.searchResult.Children.Add(msg);
        }


        /// <summary>
        /// Sets up the transfer layout as three 110-pixel columns plus one Auto column in each
        /// grid. The Auto columns are sized separately in each grid, from the header text in one
        /// and from the links in the other. Their widths can therefore differ, and the header text
        /// starts with a tab.
        /// </summary>
        private void GridZhong()
        {
            this.Params.ColumnDefinitions.Clear();
            this.Params.Children.Clear();
            this.searchResult.ColumnDefinitions.Clear();
            this.searchResult.Children.Clear();

            ColumnDefinition col2_1 = new ColumnDefinition();
            col2_1.Width = new GridLength(110);
            this.searchResult.ColumnDefinitions.Add(col2_1);
            ColumnDefinition col2 = new ColumnDefinition();
            col2.Width = new GridLength(110);
            this.Params.ColumnDefinitions.Add(col2);

            TextBlock textfunction = new TextBlock();
            textfunction.Text = "方案";
            textfunction.VerticalAlignment = VerticalAlignment.Center;
            textfunction.HorizontalAlignment = HorizontalAlignment.Center;
            textfunction.SetValue(Grid.ColumnProperty, 0);
            textfunction.SetValue(Grid.RowProperty, 0);
            this.Params.Children.Add(textfunction);

            ColumnDefinition col3 = new ColumnDefinition();
            col3.Width = new GridLength(110);
            this.Params.ColumnDefinitions.Add(col3);
            ColumnDefinition col2_2 = new ColumnDefinition();
            col2_2.Width = new GridLength(110);
            this.searchResult.ColumnDefinitions.Add(col2_2);

            TextBlock textlucheng = new TextBlock();
            textlucheng.Text = "总里程";
            textlucheng.VerticalAlignment = VerticalAlignment.Center;
            textlucheng.HorizontalAlignment = HorizontalAlignment.Center;
            textlucheng.SetValue(Grid.ColumnProperty, 1);
            textlucheng.SetValue(Grid.RowProperty, 0);
            this.Params.Children.Add(textlucheng);


            ColumnDefinition col4 = new ColumnDefinition();
            col4.Width = new GridLength(110);
            this.Params.ColumnDefinitions.Add(col4);
            ColumnDefinition col2_3 = new ColumnDefinition();
            col2_3.Width = new GridLength(110);
            this.searchResult.ColumnDefinitions.Add(col2_3);

            TextBlock texttime = new TextBlock();
            texttime.Text = "总用时";
            texttime.VerticalAlignment = VerticalAlignment.Center;
            texttime.HorizontalAlignment = HorizontalAlignment.Center;
            texttime.SetValue(Grid.ColumnProperty, 2);
            texttime.SetValue(Grid.RowProperty, 0);
            this.Params.Children.Add(texttime);

            ColumnDefinition col5 = new ColumnDefinition();
            col5.Width = GridLength.Auto;
            this.Params.ColumnDefinitions.Add(col5);
            ColumnDefinition col2_4 = new ColumnDefinition();
            col2_4.Width = GridLength.Auto;
            this.searchResult.ColumnDefinitions.Add(col2_4);

            TextBlock textdetail = new TextBlock();
            textdetail.Text = "\t详细时刻";
            textdetail.VerticalAlignment = VerticalAlignment.Center;
            textdetail.HorizontalAlignment = HorizontalAlignment.Center;
            textdetail.SetValue(Grid.ColumnProperty, 3);
            textdetail.SetValue(Grid.RowProperty, 0);
            this.Params.Children.Add(textdetail);
        }



        /// <summary>
        /// Runs when the POST finishes. Only when Error is null is Result read, because reading
        /// Result after a failed request throws. The layout method must run before the matching row
        /// builder, since the builders need columns and a cleared grid.
        /// </summary>
        private void CardInfoUp_Completed(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                RailwayClass railway = new RailwayClass();                 //创建railway类的一个实例  

                // Any '!' anywhere in the reply selects the transfer layout.
                if (e.Result.IndexOf("!") != -1)
                {
                    // Replace with null removes every '!', so "a!b" becomes "ab" before parsing.
                    string html = e.Result.Replace("!", null);                 //截取带"!"为有中转的票
                    // The dialog blocks until the user confirms, so the waiting text stays on
                    // screen until the table is built after OK.
                    MessageBox.Show("您的旅途线路的列车可能需要中转,点击按钮[确定]显示可以的中转方案", "温馨提示：", MessageBoxButton.OK);
                    GridZhong();
                    Zhong(html, railway);
                    // Grid lines are on only for the transfer table, and they are turned off again
                    // for direct results so they do not stay from an earlier search.
                    this.searchResult.ShowGridLines = true;
                }
                else                                                        //说明是无中转
                {
                    GridNoZhong();
                    noZhong(e.Result, railway);
                    this.searchResult.ShowGridLines = false;
                }
            }
            else
            {
                // Nothing is cleared on failure, so the waiting message stays in searchResult
                // until the next submit.
                MessageBox.Show("此操作出现错误！");
            }
        }

    }
}
