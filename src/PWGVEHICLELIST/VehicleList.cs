using System;
using System.Collections.Generic;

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

        public int LoadFromFile(string fileName, ref s_VEHICLE_FILE vehicleFile)
        {
            throw new NotImplementedException();
        }
    }
}
