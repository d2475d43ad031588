// Stand-in for the Xiamen bus server's data: stations, lines, buses moving with the clock, news, help, users.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace BusServer
{
    public class Station
    {
        /// <summary>Holds no "-": the app joins stop names with "-" and " - ".</summary>
        public string Name { get; set; }
        public double Lat { get; set; }
        public double Lng { get; set; }
    }

    public class Line
    {
        public string Number { get; set; }
        /// <summary>The stops of direction "0"; direction "1" runs them backwards.</summary>
        public List<string> Stops { get; set; }
        /// <summary>First and last bus times, one per direction ("0", "1").</summary>
        public List<string> First { get; set; }
        public List<string> Last { get; set; }

        public List<string> StopsOf(string direction)
        {
            List<string> stops = new List<string>(Stops);
            if (direction == "1")
                stops.Reverse();
            return stops;
        }

        /// <summary>1-based order of a station in a direction, 0 when the line does not stop there.</summary>
        public int OrderOf(string direction, string station)
        {
            return StopsOf(direction).IndexOf(station) + 1;
        }
    }

    public class Bus
    {
        public string Plate { get; set; }
        public string Line { get; set; }
        public string Direction { get; set; }
        public string Crowded { get; set; }
    }

    public class Item
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public string Imgtype { get; set; }
        public string Imgdata { get; set; }
        public string Clickurl { get; set; }
    }

    public class User
    {
        public string Phone { get; set; }
        public string Password { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Where a bus is now. Each bus runs its direction's stops from first to last and starts over,
    /// one stop per SecondsPerStop: half of it standing at a stop, half on the way to the next.
    /// The buses of a line's direction are spread evenly over that round.
    /// </summary>
    public class BusPosition
    {
        public Bus Bus;
        public Line Line;
        public List<string> Stops;
        /// <summary>1-based stop the bus is at (Status "0") or heading to (Status "1").</summary>
        public int Index;
        public string Status;
        /// <summary>Half-stop steps since the first stop; at stop k it is 2(k-1).</summary>
        public int Phase;
        /// <summary>How far through the current half-stop step, 0..1.</summary>
        public double Fraction;
    }

    public class BusData
    {
        public string City { get; set; }
        public double SecondsPerStop { get; set; }
        public List<Station> Stations { get; set; }
        public List<Line> Lines { get; set; }
        public List<Bus> Buses { get; set; }
        public List<Item> News { get; set; }
        public List<Item> Help { get; set; }
        public List<User> Users { get; set; }

        public static BusData Load(string path)
        {
            JsonSerializerOptions options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
            return JsonSerializer.Deserialize<BusData>(File.ReadAllText(path), options);
        }

        public Station FindStation(string name)
        {
            return Stations.FirstOrDefault(s => s.Name == (name ?? "").Trim());
        }

        /// <summary>A line by its number; "1" and "1路" name the same line.</summary>
        public Line FindLine(string number)
        {
            string n = (number ?? "").Trim();
            if (n.EndsWith("路"))
                n = n.Substring(0, n.Length - 1);
            return Lines.FirstOrDefault(l => string.Equals(l.Number, n, StringComparison.OrdinalIgnoreCase));
        }

        public User FindUser(string phone, string password)
        {
            return Users.FirstOrDefault(u => u.Phone == phone && u.Password == password);
        }

        public Bus FindBus(string plate)
        {
            string p = (plate ?? "").Replace(" ", "").Trim();
            return Buses.FirstOrDefault(b => string.Equals(b.Plate, p, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Station version: changes whenever the station names change.</summary>
        public string StationVersion()
        {
            uint hash = 2166136261;
            foreach (char c in string.Join("\n", Stations.Select(s => s.Name)))
                hash = (hash ^ c) * 16777619;
            return hash.ToString("x8");
        }

        public BusPosition PositionOf(Bus bus, DateTimeOffset now)
        {
            Line line = FindLine(bus.Line);
            List<string> stops = line.StopsOf(bus.Direction);
            int phases = 2 * stops.Count - 1;
            double step = SecondsPerStop / 2;
            List<Bus> mates = Buses.Where(b => b.Line == bus.Line && b.Direction == bus.Direction).ToList();
            double offset = (double)phases * mates.IndexOf(bus) / mates.Count;
            double t = now.ToUnixTimeMilliseconds() / 1000.0 / step + offset;
            int phase = (int)(Math.Floor(t) % phases);
            BusPosition pos = new BusPosition { Bus = bus, Line = line, Stops = stops, Phase = phase, Fraction = t - Math.Floor(t) };
            if (phase % 2 == 0)
            {
                pos.Index = phase / 2 + 1;
                pos.Status = "0";
            }
            else
            {
                pos.Index = (phase + 1) / 2 + 1;
                pos.Status = "1";
            }
            return pos;
        }

        /// <summary>Longitude and latitude of a bus: at its stop, or part way to the next one.</summary>
        public (double lng, double lat) GpsOf(BusPosition pos)
        {
            Station to = FindStation(pos.Stops[pos.Index - 1]);
            if (pos.Status == "0")
                return (to.Lng, to.Lat);
            Station from = FindStation(pos.Stops[pos.Index - 2]);
            return (from.Lng + (to.Lng - from.Lng) * pos.Fraction, from.Lat + (to.Lat - from.Lat) * pos.Fraction);
        }

        /// <summary>Every bus of a line in one direction, where it is now.</summary>
        public List<BusPosition> BusesOn(Line line, string direction, DateTimeOffset now)
        {
            return Buses.Where(b => b.Line == line.Number && b.Direction == direction)
                        .Select(b => PositionOf(b, now)).ToList();
        }

        /// <summary>
        /// The buses still to reach stop `order` (1-based) of a line's direction, nearest first,
        /// with the half-stop steps each needs to get there.
        /// </summary>
        public List<(BusPosition pos, int steps)> Coming(Line line, string direction, int order, DateTimeOffset now)
        {
            return BusesOn(line, direction, now)
                .Where(p => p.Index <= order)
                .Select(p => (p, 2 * (order - 1) - p.Phase))
                .OrderBy(x => x.Item2).ToList();
        }

        /// <summary>Stops between a bus and stop `order`, as the app counts them.</summary>
        public static int StopsAway(BusPosition pos, int order)
        {
            return pos.Status == "0" ? order - pos.Index : order - pos.Index + 1;
        }
    }
}
