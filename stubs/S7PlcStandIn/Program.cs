// This is a stand-in for a Siemens S7 PLC, used to run the WCS without hardware.
// It answers only the S7 subset that DORDEBEXWCS_Communicator uses.
namespace S7PlcStandIn
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 102;
            var plc = new PlcStandIn();
            plc.Written += text => Console.WriteLine(text);
            port = plc.Start(port);
            Console.WriteLine($"S7 PLC stand-in listening on 127.0.0.1:{port}");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                try
                {
                    plc.Set(line);
                }
                catch (FormatException ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
            plc.Stop();
        }
    }
}
