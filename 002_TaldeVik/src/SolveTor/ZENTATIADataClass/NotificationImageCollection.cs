/*
 * A named collection of named images, each image kept as a string field.
 */
using System;

namespace SolveTor.ZENTATIADataClass
{
    [Serializable]
    public class NotificationImageData
    {
        public string name;
        public string image;
    }

    [Serializable]
    public class NotificationImageCollection
    {
        public string name;
        public NotificationImageData[] images;
    }
}
