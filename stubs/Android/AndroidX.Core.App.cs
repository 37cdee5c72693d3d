// Stands in for AndroidX.Core.App.NotificationCompat (Builder, BigTextStyle) of Xamarin.AndroidX.Core.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App;

public class NotificationCompat
{
    public class Style
    {
    }

    public class BigTextStyle : Style
    {
        internal string? Text { get; private set; }

        public BigTextStyle BigText(string text)
        {
            Text = text;
            return this;
        }
    }

    public class Builder
    {
        string channelId;
        string? title;
        string? text;
        Style? style;

        public Builder(Context context, string channelId) => this.channelId = channelId;

        public Builder SetContentTitle(string title) { this.title = title; return this; }
        public Builder SetContentText(string text) { this.text = text; return this; }
        public Builder SetStyle(Style style) { this.style = style; return this; }
        public Builder SetChannelId(string channelId) { this.channelId = channelId; return this; }

        // The phone shows notifications as text: the icon, how they behave when tapped and the time are not kept.
        public Builder SetSmallIcon(int icon) => this;
        public Builder SetAutoCancel(bool autoCancel) => this;
        public Builder SetShowWhen(bool show) => this;
        public Builder SetContentIntent(PendingIntent intent) => this;

        /// <summary>
        /// Only a BigTextStyle carries over, as BigText; any other style is dropped here, whereas
        /// the real builder applies whatever style was set.
        /// </summary>
        public Notification Build() => new()
        {
            ChannelId = channelId,
            Title = title,
            Text = text,
            BigText = (style as BigTextStyle)?.Text
        };
    }
}
