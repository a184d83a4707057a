// Stand-in for the two web services that PhoneApp5 calls: railway.example (RailwayTicket.aspx,
// ZhongZhuanDetail.aspx) and trains.example (NumInfo.aspx). Every reply is computed from timetable.txt,
// in the formats that the app's parsers read. It listens on loopback; the app reaches it as its proxy.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace RailwayService
{
    public class Stop
    {
        public string Station, Arrival, Departure;
        public int? ArrivalMinute, DepartureMinute, Kilometres;
    }

    public class Train
    {
        public string Number, Type;
        public List<Stop> Stops = new List<Stop>();
    }

    public class RailwayServer
    {
        private readonly List<Train> trains = new List<Train>();
        private readonly List<(string SeatClass, double Rate)> fares = new List<(string, double)>();

        public RailwayServer(string timetable)
        {
            int last = 0;
            foreach (string line in File.ReadLines(timetable).Where(l => l.Trim() != "" && !l.StartsWith("#")))
            {
                string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (w[0] == "fare")
                    fares.Add((w[1], double.Parse(w[2], CultureInfo.InvariantCulture)));
                else if (w[0] == "train")
                {
                    trains.Add(new Train { Number = w[1], Type = w[2] });
                    last = 0;
                }
                else
                {
                    var stop = new Stop { Station = w[0], Arrival = w[1], Departure = w[2], Kilometres = w[3] == "?" ? null : int.Parse(w[3]) };
                    stop.ArrivalMinute = Minute(w[1], ref last);
                    stop.DepartureMinute = Minute(w[2], ref last);
                    trains.Last().Stops.Add(stop);
                }
            }
        }

        // Minutes since the train's first day began, counting on into the next days.
        private static int? Minute(string time, ref int last)
        {
            if (!TimeSpan.TryParse(time, out TimeSpan clock))
                return null;
            int minute = last / 1440 * 1440 + (int)clock.TotalMinutes;
            last = minute < last ? minute + 1440 : minute;
            return last;
        }

        public static WebApplication Create(string[] args)
        {
            var server = new RailwayServer(Path.Combine(AppContext.BaseDirectory, "timetable.txt"));
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            WebApplication app = builder.Build();
            app.MapPost("/RailwayTicket.aspx", (HttpRequest r) => server.Tickets(Query(r, "start"), Query(r, "end"))).RequireHost("railway.example");
            app.MapPost("/ZhongZhuanDetail.aspx", (HttpRequest r) => server.TransferDetail(Query(r, "start"), Query(r, "zhong"), Query(r, "end"))).RequireHost("railway.example");
            app.MapPost("/NumInfo.aspx", (HttpRequest r) => server.TrainStops(Query(r, "checi"))).RequireHost("trains.example");
            return app;
        }

        public static void Main(string[] args)
        {
            Create(args).Run();
        }

        private static string Query(HttpRequest request, string name)
        {
            return request.Query[name].ToString().Trim();
        }

        // Each train that stops at from and later at to, with those two stops.
        private List<(Train Train, Stop From, Stop To)> Legs(string from, string to)
        {
            var legs = new List<(Train, Stop, Stop)>();
            foreach (Train train in trains)
            {
                int i = train.Stops.FindIndex(s => s.Station == from);
                int j = train.Stops.FindIndex(s => s.Station == to);
                if (i >= 0 && i < j)
                    legs.Add((train, train.Stops[i], train.Stops[j]));
            }
            return legs;
        }

        private static int? Minutes(Stop from, Stop to)
        {
            return to.ArrivalMinute - from.DepartureMinute;
        }

        private static int? Kilometres(Stop from, Stop to)
        {
            return to.Kilometres - from.Kilometres;
        }

        private static string Span(int? minutes, string hours, string rest)
        {
            return minutes == null ? null : (minutes >= 60 ? minutes / 60 + hours : "") + minutes % 60 + rest;
        }

        private static string Known(string value)
        {
            return value == "?" ? "" : value;
        }

        // The direct trains; where there is none, '!' and the routes through a middle station.
        public string Tickets(string start, string end)
        {
            var legs = Legs(start, end);
            if (legs.Count > 0)
                return string.Concat(legs.Select(l => l.Train.Number + "\n" + l.Train.Type + "|" + start + "\n" + end + "|" + Known(l.From.Departure) + "|"
                    + Known(l.To.Arrival) + "|" + string.Join("\n", fares.Select(f => f.SeatClass + ":" + (f.Rate * Kilometres(l.From, l.To))?.ToString("0.0", CultureInfo.InvariantCulture) + "元")) + "|@\n"));
            var routes = (from middle in trains.SelectMany(t => t.Stops).Select(s => s.Station).Distinct()
                          let first = Legs(start, middle)
                          let second = Legs(middle, end)
                          where first.Count > 0 && second.Count > 0
                          select new
                          {
                              Middle = middle,
                              Kilometres = first.Min(l => Kilometres(l.From, l.To)) + second.Min(l => Kilometres(l.From, l.To)),
                              Minutes = first.Min(l => Minutes(l.From, l.To)) + second.Min(l => Minutes(l.From, l.To)),
                          }).OrderBy(r => r.Kilometres).ToList();
            if (routes.Count == 0)
                return "";
            return "!" + string.Concat(routes.Select((r, i) => (i + 1) + "|" + start + "|" + r.Middle + "|" + end + "|" + r.Kilometres + "公里|" + Span(r.Minutes, "小时", "分") + "|@\r\n"));
        }

        // The first leg's trains, '!', the second leg's.
        public string TransferDetail(string start, string middle, string end)
        {
            return LegTrains(start, middle) + "!" + LegTrains(middle, end);
        }

        private string LegTrains(string from, string to)
        {
            return string.Concat(Legs(from, to).Select(l => l.Train.Number + "|" + l.Train.Type + "|" + Known(l.From.Departure) + "|" + Known(l.To.Arrival) + "|"
                + Span(Minutes(l.From, l.To), "小时", "分") + "|" + Kilometres(l.From, l.To) + "公里|"));
        }

        // A train's stops in the service's short codes; a value the timetable lacks is a lone '@'.
        public string TrainStops(string number)
        {
            Train train = trains.FirstOrDefault(t => t.Number == number);
            if (train == null)
                return "";
            Stop first = train.Stops[0];
            return string.Concat(train.Stops.Select((s, i) => Field(train.Number) + Field(s.Station)
                + Field(i == 0 ? "s" : s.Arrival == "?" ? null : s.Arrival)
                + Field(i == train.Stops.Count - 1 ? "z" : s.Departure == "?" ? null : s.Departure)
                + Field(i == 0 ? "0m" : Span((s.ArrivalMinute ?? s.DepartureMinute) - first.DepartureMinute, "h", "m"))
                + Field(s.Kilometres == null ? null : s.Kilometres + "g")));
        }

        private static string Field(string value)
        {
            return value == null ? "@" : value + "|";
        }
    }
}
