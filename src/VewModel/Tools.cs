/*
 * Provides a string extension that reduces a phone string to at most its last ten digits, and a
 * helper that shows a transient tray balloon.
 */
using System;
using System.Linq;

namespace Manager.VewModel
{
    public static class Tools
    {
        /// <summary>
        /// Keeps only the characters 0–9 and, when there are more than ten, only the last ten. For
        /// example, "a(12)345-678-901" gives "12345678901", which becomes "2345678901". Input with
        /// no digits returns "-".
        /// </summary>
        public static string ToCRMPhone(this string line)
        {
            var numbers = "0123456789";
            string digits = line.ToCharArray().Where(c => numbers.Contains(c.ToString()))
                .Aggregate("", (current, c) => current + c);

            if (digits.Length > 10) digits = digits.Substring(digits.Length-10,10);

            return digits.Length <=0 ? "-" : digits;
        }

        /// <summary>
        /// Creates a new tray icon on each call and disposes it when the balloon is closed or
        /// clicked. The time value, in milliseconds, is passed to ShowBalloonTip. Visible is set
        /// first because a hidden NotifyIcon shows no balloon.
        /// </summary>
        public static void BalloonNotify(string text, int time = 5000)
        {
            System.Windows.Forms.NotifyIcon ni = new System.Windows.Forms.NotifyIcon();
            ni.Icon = System.Drawing.SystemIcons.Information;
            ni.BalloonTipText = text;
            ni.BalloonTipClosed += (sender, e) => ni.Dispose();
            ni.BalloonTipClicked += (sender, e) => ni.Dispose();
            ni.Visible = true;
            ni.ShowBalloonTip(time);
        }
    }
}
