/*
 * Holds the highlight center's observable state: category list, selected category, clips per
 * category id, selected clip and angle, loading flag and error message. Selection setters force a
 * notification so subscribers react even when the same value is set again. Selections that carry
 * ids also log analytics events. Clip lists are reactive properties keyed by category id, created
 * on first access, so a subscriber can hold one before its data arrives.
 */
using System.Collections.Generic;
using System;
using TaldeVik.Analytics;
using UniRx;
using Zenject;

namespace TaldeVik.HighlightCenter.State
{
    public class HighlightCenterState
    {
        [Inject] private AnalyticsManager analytics;
        public ReactiveProperty<List<Category>> CategoryList = new ReactiveProperty<List<Category>>(null);
        public ReactiveProperty<Category> CurrentCategory = new ReactiveProperty<Category>(null);
        public Dictionary<string, ReactiveProperty<List<Clip>>> ClipList = new Dictionary<string, ReactiveProperty<List<Clip>>>();
        public ReactiveProperty<Clip> CurrentClip = new ReactiveProperty<Clip>(null);
        public ReactiveProperty<Angle> CurrentAngle = new ReactiveProperty<Angle>(null);
        public BoolReactiveProperty Loading = new BoolReactiveProperty(false);
        /// <summary>
        /// Starts as the text None rather than null or empty.
        /// </summary>
        public StringReactiveProperty ErrorMessage = new StringReactiveProperty("None");

        public void AddCategories(List<Category> categories)
        {
            CategoryList.Value = categories;
        }

        public void SetCategory(Category category)
        {
            // A null category is still published; the analytics event is logged only when the id
            // is non-empty.
            CurrentCategory.SetValueAndForceNotify(category);
            if (!string.IsNullOrEmpty(category?.id))
            {
                analytics.LogEvent_CategorySelected(category?.id);
            }
        }

        public void SetCurrentClip(Clip clip)
        {
            CurrentClip.SetValueAndForceNotify(clip);
        }

        public void SetCurrentAngle(Angle angle)
        {          
            CurrentAngle.SetValueAndForceNotify(angle);
            // Logs when either the angle id or the camera id is set. A missing current category,
            // or one with an empty id, is reported as NoCategory.
            if (!string.IsNullOrEmpty(angle?.id) || !string.IsNullOrEmpty(angle?.camera_id))
            {
                var category = !string.IsNullOrEmpty(CurrentCategory.Value?.id) ? CurrentCategory.Value?.id : "NoCategory";
                analytics.LogEvent_ClipPlayed(angle?.id, angle?.camera_id, category);
            }
        }

        public void SetClips(string category, List<Clip> clips)
        {
            // Replaces the whole list, reusing an existing property so subscribers obtained
            // through GetClipList stay attached.
            if (ClipList.ContainsKey(category))
            {
                ClipList[category].Value = clips;
            }
            else
            {
                ClipList.Add(category, new ReactiveProperty<List<Clip>>(clips));
            }
        }

        public void AddClips(string category, List<Clip> clips)
        {
            if (ClipList.ContainsKey(category))
            {
                // Copies before appending so the property receives a new list reference; assigning
                // the same reference would not be seen as a change. For example, an existing list
                // of a and b plus a batch of c publishes a new list of a, b and c.
                var mergedList  = new List<Clip>(ClipList[category].Value);
                mergedList.AddRange(clips);
                ClipList[category].Value = mergedList;
            }
            else
            {
                ClipList.Add(category, new ReactiveProperty<List<Clip>>(clips));
            }
        }


        public void SetLoading(bool state)
        {
            Loading.Value = state;
        }

        public ReactiveProperty<List<Clip>> GetClipList(string category)
        {
            if (ClipList.ContainsKey(category))
            {
                return ClipList[category];
            }
            else
            {
                // An unknown category gets an empty list property that later SetClips or AddClips
                // calls will update in place.
                ClipList.Add(category, new ReactiveProperty<List<Clip>>(new List<Clip>()) );
                return ClipList[category];
            }
        }

        public ReactiveProperty<List<Clip>> GetCurrentClipList()
        {
            // Throws when no category is selected or its id is empty.
            if (string.IsNullOrEmpty(CurrentCategory.Value?.id))
            {
                throw new Exception("Category is still null");
            }

            return GetClipList(  CurrentCategory.Value.id);
        }

        public void SetErrorMessage(string message)
        {
            ErrorMessage.Value = message;
        }
    }
}
