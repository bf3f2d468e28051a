/*
 * Declares Requests, which holds three public string lists that start null.
 */
using System.Collections.Generic;

namespace ServerDataModel
{
    public class Requests
    {
        public List<string> get_life;
        public List<string> you_stuck;
        public List<string> you_lost;
    }
}
