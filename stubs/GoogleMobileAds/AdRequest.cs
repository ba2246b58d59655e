// Stand-in for the mobile ad SDK's ad request and its builder (namespace GoogleMobileAds.Api).
// Written from its callers in src/ only: a request just carries the extras it was built with.
using System.Collections.Generic;
using System.Text;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private readonly List<KeyValuePair<string, string>> extras;

        private AdRequest(List<KeyValuePair<string, string>> extras)
        {
            this.extras = extras;
        }

        /// <summary>"" without extras, else " (key=value, ...)" for the console lines.</summary>
        internal string DescribeExtras()
        {
            if (extras.Count == 0) return string.Empty;
            StringBuilder sb = new StringBuilder(" (");
            for (int i = 0; i < extras.Count; i++)
            {
                if (i > 0) sb.Append(", ");
                sb.Append(extras[i].Key).Append('=').Append(extras[i].Value);
            }
            return sb.Append(')').ToString();
        }

        public class Builder
        {
            private readonly List<KeyValuePair<string, string>> extras = new List<KeyValuePair<string, string>>();

            /// <summary>Adds a network extra; a later value for the same key replaces the earlier one.</summary>
            public Builder AddExtra(string key, string value)
            {
                for (int i = 0; i < extras.Count; i++)
                {
                    if (extras[i].Key == key)
                    {
                        extras[i] = new KeyValuePair<string, string>(key, value);
                        return this;
                    }
                }
                extras.Add(new KeyValuePair<string, string>(key, value));
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest(new List<KeyValuePair<string, string>>(extras));
            }
        }
    }
}
