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
        int smallIcon;
        bool autoCancel;
        bool showWhen = true;
        Style? style;
        PendingIntent? contentIntent;

        public Builder(Context context, string channelId) => this.channelId = channelId;

        public Builder SetContentTitle(string title) { this.title = title; return this; }
        public Builder SetContentText(string text) { this.text = text; return this; }
        public Builder SetSmallIcon(int icon) { smallIcon = icon; return this; }
        public Builder SetAutoCancel(bool autoCancel) { this.autoCancel = autoCancel; return this; }
        public Builder SetShowWhen(bool show) { showWhen = show; return this; }
        public Builder SetStyle(Style style) { this.style = style; return this; }
        public Builder SetContentIntent(PendingIntent intent) { contentIntent = intent; return this; }
        public Builder SetChannelId(string channelId) { this.channelId = channelId; return this; }

        public Notification Build() => new()
        {
            ChannelId = channelId,
            Title = title,
            Text = text,
            BigText = (style as BigTextStyle)?.Text,
            SmallIcon = smallIcon,
            AutoCancel = autoCancel,
            ShowWhen = showWhen,
            ContentIntent = contentIntent
        };
    }
}
