/*
 * Deserializes a JSON string into T with Newtonsoft.Json as a ThreadedJob, started from the
 * constructor, leaving the result in output.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace TaldeVik {
  public class DeserializeJob<T> : ThreadedJob {
    private string jsonText;
    public T output { get; set; }

    public DeserializeJob(string json) {
      jsonText = json;
      Start();
    }

    protected override void ThreadFunction() {
      // Ignore skips JSON nulls, so fields keep initializer values such as
      // RGDrawMatchDataClass.winner_id.
      Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings() {
        NullValueHandling = NullValueHandling.Ignore
      };

      output = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(jsonText, settings);
    }
  }
}
