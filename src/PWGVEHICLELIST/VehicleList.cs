using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PWGVEHICLELIST
{
    public struct s_VEHICLE
    {
        public string Brand;
        public string Model;
        public string ModelDesc;
        public string Engine;
        public string HP;
        public string ECUModel;
        public string ECUVersion;
        public string CambioType;
        public string CambioModel;
        public string DBDiff;
        public string CambioDBDiff;
    }

    /// <summary>
    /// Lista dei veicoli di un gruppo
    /// </summary>
    public struct s_VEHICLE_FILE
    {
        public string Group;
        public List<s_VEHICLE> Vehicles;

        public s_VEHICLE_FILE(string group)
        {
            Group = group;
            Vehicles = new List<s_VEHICLE>();
        }
    }

    /// <summary>
    /// Lettura delle liste veicoli
    /// </summary>
    public class VehicleList
    {
        public string DefaultCustomSuffix = "_custom";
        public string DefaultListFileExt = ".lst";

        /// <summary>
        /// Legge la lista: una riga per veicolo, campi separati da ';' nell'ordine di s_VEHICLE,
        /// righe che iniziano con '#' ignorate. Restituisce 0, -1 se il file manca.
        /// </summary>
        public int LoadFromFile(string fileName, ref s_VEHICLE_FILE vehicleFile)
        {
            if (!File.Exists(fileName))
                return -1;
            vehicleFile.Vehicles = new List<s_VEHICLE>();
            foreach (string line in File.ReadAllLines(fileName).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
            {
                string[] f = line.Split(';').Concat(Enumerable.Repeat(string.Empty, 11)).ToArray();
                vehicleFile.Vehicles.Add(new s_VEHICLE
                {
                    Brand = f[0], Model = f[1], ModelDesc = f[2], Engine = f[3], HP = f[4], ECUModel = f[5],
                    ECUVersion = f[6], CambioType = f[7], CambioModel = f[8], DBDiff = f[9], CambioDBDiff = f[10]
                });
            }
            return 0;
        }
    }
}
