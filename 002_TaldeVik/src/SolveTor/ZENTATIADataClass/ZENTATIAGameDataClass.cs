/*
 * Channel listing model: each channel has a callsign, logo, messages and its current airing with
 * content and program ids. A game data object pairs channels with a main menu game, and
 * availability records keep start and end as unparsed strings.
 */
using System;


namespace SolveTor.ZENTATIADataClass
{
    [Serializable]
    public class ZENTATIAChannel {
        public string name;
        public string callsign;
        public string logo_url;
        public string roadblock_message;
        public ZENTATIAChannelAiring airing;
        public string live_stats_url;
    }

    [Serializable]
    public class ZENTATIAChannelAiring {
        public string title;
        public string content_id;
        public string program_id;
        public string thumbnail_url;
        public string start;
        public bool is_live;
        public bool is_replay;
    }
    
    [Serializable]
    public class ZENTATIAGameDataClass
    {        
        public ZENTATIAChannel[] channels;
        public MainMenuGame main_menu_game;
    }

    [Serializable]
    public class ZENTATIAContentAvailabiliy
    {
        public bool available;
        public string start;
        public string end;
        public string program_id;
        public string title;
    }
}
