/*
 * Holds a set of public collections, all created empty by the constructor so callers can add to
 * them at once: a map from name to int, a map from int to field name, and five lists of int class
 * ids.
 */
using System.Collections.Generic;
using City;

namespace City.Data
{
    public class MidPressMetaData
    {
        public MidPressMetaData()
        {
            DicNameAndPressLeve = new Dictionary<string, int>();
            DicClsAndFldName = new Dictionary<int, string>();
            BigUserClsIds = new List<int>();
            SmallUserClsIds = new List<int>();
            BoosteClsIds = new List<int>();
            GasResClsIds = new List<int>();
            ValveClsIds = new List<int>();
        }

        //压力等级
        public Dictionary<string, int> DicNameAndPressLeve;
        //对应字段名
        public Dictionary<int, string> DicClsAndFldName;
        //大用户分摊
        public List<int> BigUserClsIds;
        //小用户分摊
        public List<int> SmallUserClsIds;
        //加压站分摊
        public List<int> BoosteClsIds;
        //气源分摊
        public List<int> GasResClsIds;
        //阀门分摊
        public List<int> ValveClsIds;
    }
}
