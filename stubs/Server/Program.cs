// 游戏网络服务器的替身 (stand-in of the game's web server): game info, sponsor names, score upload
// and ranking. The game's hard-coded hosts reach it through the standard http_proxy setting, so
// requests arrive in proxy form (GET http://host/path?query HTTP/1.1); it routes by path and query
// only, whatever the host. The info and sponsor answers are files in the data folder (written with
// defaults when missing, edit them to change the answers); uploaded scores are kept in records.json.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Web;

namespace HeadMaster.Server
{
    /// <summary>
    /// 一条上传的成绩（每个 user_key 一条，再次上传替换旧的）
    /// </summary>
    public class Record
    {
        public string UserKey { get; set; }
        public string Name { get; set; }
        public long Record1 { get; set; }       // 声望（排行榜据此显示学校等级）
        public long Record2 { get; set; }       // 得分（排名依据）
        public long Record3 { get; set; }       // 资金
        public long Record4 { get; set; }       // 面积
        public long Time { get; set; }          // 游戏时间编码
        public string Version { get; set; }
    }

    public static class Program
    {
        // 排行榜最多返回的条数
        private const int RankCount = 100;

        private const string DefaultGame = "{\"1\":{\"version\":\"1.0.0\",\"update\":\"http://yxzm.example:8080/yxzm/update.html\",\"other\":\"http://yxzm.example:8080/yxzm/more.html\",\"forum\":\"http://yxzm.example:8080/yxzm/forum.html\",\"active\":1}}";
        private const string DefaultSponsor = "{\"1\":[\"街口文具店\",\"育苗书屋\",\"阳光早餐铺\"],\"2\":[\"启明教育基金会\",\"青禾印刷厂\",\"远航体育用品\"],\"3\":[\"华章出版社\",\"北辰科技公司\",\"长风建设集团\"],\"4\":[\"星河电子集团\",\"鼎盛实业集团\",\"瀚海教育基金会\"],\"5\":[\"寰宇控股集团\",\"天穹航空公司\",\"百川投资集团\"]}";

        private static readonly JsonSerializerOptions _json_options = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };
        private static string _data_path;
        private static List<Record> _records;

        public static void Main(string[] args)
        {
            int port = int.Parse(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SERVER_PORT") ?? "8765");
            _data_path = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("SERVER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "data");
            Directory.CreateDirectory(_data_path);
            WriteDefault("game.txt", DefaultGame);
            WriteDefault("sponsor.json", DefaultSponsor);
            string records_file = Path.Combine(_data_path, "records.json");
            _records = File.Exists(records_file) ? JsonSerializer.Deserialize<List<Record>>(File.ReadAllText(records_file), _json_options) : new List<Record>();

            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("listening on http://127.0.0.1:{0}/ (data: {1})", port, _data_path);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        Serve(client.GetStream());
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                    }
                }
            }
        }

        private static void WriteDefault(string file, string text)
        {
            string path = Path.Combine(_data_path, file);
            if (!File.Exists(path))
            {
                File.WriteAllText(path, text);
            }
        }

        /// <summary>
        /// 处理一个请求：读请求行和请求头（调用方只发 GET，参数都在地址里），按路径回复后关闭连接
        /// </summary>
        private static void Serve(NetworkStream stream)
        {
            stream.ReadTimeout = 10000;
            var reader = new StreamReader(stream, Encoding.ASCII);
            string line = reader.ReadLine();
            if (line == null)
            {
                return;
            }
            string[] request = line.Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            // 绝对地址（代理形式）取其路径，普通路径照常
            Uri uri = new Uri(new Uri("http://localhost/"), request[1]);
            NameValueCollection query = HttpUtility.ParseQueryString(uri.Query);
            int status = 200;
            string body;
            try
            {
                switch (uri.AbsolutePath)
                {
                    case "/yxzm/game.txt":
                        body = File.ReadAllText(Path.Combine(_data_path, "game.txt"));
                        break;
                    case "/yxzm/sponsor.php":
                        body = File.ReadAllText(Path.Combine(_data_path, "sponsor.json"));
                        break;
                    case "/yxzm/game.php":
                        body = Upload(query);
                        break;
                    case "/game/rank.php":
                        body = Rank(query);
                        break;
                    default:
                        status = 404;
                        body = "{\"code\":404}";
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentNullException || e is OverflowException)
            {
                // 参数缺失或不是数字
                body = "{\"code\":1}";
            }
            Console.WriteLine("{0} {1} -> {2} {3}", request[0], request[1], status, body.Length > 200 ? body.Substring(0, 200) + "…" : body);
            byte[] data = Encoding.UTF8.GetBytes(body);
            string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n";
            stream.Write(Encoding.ASCII.GetBytes(head));
            stream.Write(data);
        }

        /// <summary>
        /// 成绩按得分从高到低；同分时先上传的在前
        /// </summary>
        private static List<Record> Sorted()
        {
            return _records.OrderByDescending(r => r.Record2).ToList();
        }

        /// <summary>
        /// 上传成绩：保存后回复 code、名次 rank（从 1 起）和排在其后的成绩数 win
        /// </summary>
        private static string Upload(NameValueCollection query)
        {
            var record = new Record
            {
                UserKey = query["user_key"] ?? throw new ArgumentNullException("user_key"),
                Name = query["user_name"] ?? string.Empty,
                Record1 = long.Parse(query["record1"]),
                Record2 = long.Parse(query["record2"]),
                Record3 = long.Parse(query["record3"]),
                Record4 = long.Parse(query["record4"]),
                Time = long.Parse(query["user_time"]),
                Version = query["version"],
            };
            _records.RemoveAll(r => r.UserKey == record.UserKey);
            _records.Add(record);
            File.WriteAllText(Path.Combine(_data_path, "records.json"), JsonSerializer.Serialize(_records, _json_options));
            List<Record> sorted = Sorted();
            int rank = sorted.IndexOf(record) + 1;
            return JsonSerializer.Serialize(new { Code = 0, Rank = rank, Win = sorted.Count - rank }, _json_options);
        }

        /// <summary>
        /// 排行榜：前 RankCount 条（按名次排好），rank 为该 user_key 的名次，没有成绩时为 0
        /// </summary>
        private static string Rank(NameValueCollection query)
        {
            List<Record> sorted = Sorted();
            int rank = sorted.FindIndex(r => r.UserKey == query["user_key"]) + 1;
            var list = sorted.Take(RankCount).Select(r => new { r.Name, r.Record1, r.Record2, r.Time });
            return JsonSerializer.Serialize(new { Code = 0, Rank = rank, RankList = list }, _json_options);
        }
    }
}
