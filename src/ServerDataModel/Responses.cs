/*
 * Declares Responses, which holds two public object lists that start null.
 */
using System.Collections.Generic;

namespace ServerDataModel
{
    public class Responses
    {
        public List<object> get_coins;
        public List<object> get_life;
    }
}
