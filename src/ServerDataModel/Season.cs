using System;

namespace ServerDataModel
{
    /// <summary>
    /// One season's progress as the server keeps it. The arrays start empty because SyncHelper
    /// grows them from their current length.
    /// </summary>
    [Serializable]
    public class Season
    {
        public Level[] levels = new Level[0];
        public Level[] bonus_levels = new Level[0];
    }
}
