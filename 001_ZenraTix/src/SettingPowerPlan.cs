/*
 * Keeps running power-usage totals for each hour of a day, each day of a week and each day of a
 * month, stores them in an XML file, and draws each series as Rectangle bars in WPF stack panels.
 * Load reads the file for a given date, rebuilds the three lists (24, 7 and 31 entries), sets the
 * current slot indices and calls setAllPowerPlan to pick scales and draw. Each assignment to
 * PowerValue adds into the current slot of all three lists and, while the window is visible,
 * redraws the affected bars. SavePowerPlan writes the current hour's total into the shared
 * document and moves the indices to the present time. All state is static, and Load must run
 * before PowerValue, SavePowerPlan or ClearValue, which index the lists and use doc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;
using System.Xml.Linq;

namespace ZenraTix
{
    class SettingPowerPlan
    {
        private static int currentHour = 0;//TimerEvent内で消費電力を保存する時間のインデックス
        /// <summary>
        /// Index into week: the numeric DayOfWeek value, 0 for Sunday through 6 for Saturday.
        /// </summary>
        private static int currentWeek = 0;//TimerEvent内で消費電力を保存する時間のインデックス
        /// <summary>
        /// Zero-based day of the month, so the 1st maps to slot 0.
        /// </summary>
        private static int currentMonth = 0;//TimerEvent内で消費電力を保存する時間のインデックス
        /// <summary>
        /// Power value that a full-height bar (185 units) stands for in the daily chart; it grows
        /// in steps of 30000.
        /// </summary>
        private static double maxDaily = 30000;//日ごとの電力使用量
        private static double maxWeek = 160000;//週ごとの電力使用量
        /// <summary>
        /// Starts at 100, but every assignment through MaxMonth raises it to at least 160000.
        /// </summary>
        private static double maxMonth = 100;//月ごとの電力使用量
        /// <summary>
        /// Every child of these panels is cast to Rectangle, and the index-based code expects at
        /// least 24, 7, 31 and 33 children respectively.
        /// </summary>
        private static StackPanel weekStackPanel = new StackPanel();
        private static StackPanel realTimeStackPane = new StackPanel();
        private static StackPanel dailyStackPanel = new StackPanel();
        private static StackPanel monthStackPanel = new StackPanel();
        private static double powerValue = 0;//現在使用しているPower値が代入される
        private static bool isWindowsVisible = false;//ウィンドウが現在表示されているかのフラグ．
        private static List<double> hours = new List<double>();//保存する消費電力が格納される配列
        private static List<double> week = new List<double>();//保存する消費電力が格納される配列
        private static List<double> month = new List<double>();//保存する消費電力が格納される配列


        private static DateTime latestHireDate = DateTime.Today;//最後にProgressBarを更新した日付
        /// <summary>
        /// Folder under the user's Documents folder; Load creates it if it is missing.
        /// </summary>
        public static string m_sProfileFullPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\EPSON DIRECT" ;
        /// <summary>
        /// Holds XML despite the extension: a root element with Information elements per date, each
        /// holding Detal elements per hour.
        /// </summary>
        private static string PowerPlanFileNameXML = m_sProfileFullPath + @"\pcops.txt";
        /// <summary>
        /// Null until Load runs; SavePowerPlan and ClearValue read its root.
        /// </summary>
        private static XDocument doc;
        public static double MaxDaily
        {
            get { return maxDaily; }
            set
            {
                // Floors the scale: any value at or below 30000 becomes 30000.
                if (value <= 30000)
                    value = 30000;

                //横方向のProgressbarの変更
                foreach (Rectangle item in DailyStackPanel.Children)
                {
                    // Runs before maxDaily is updated, so each bar is rescaled from the old
                    // maximum to the new one, keeping the power it stands for: height 185 at 30000
                    // becomes 92.5 at 60000.
                    item.Height = (item.Height / 185.0 * maxDaily / value) * 185.0;
                }

                maxDaily = value;
                // The new maximum is also passed on to Tab_PowerPlan.
                Tab_PowerPlan.DailyMax = value;
            }
        }
        public static double MaxWeek
        {
            get { return maxWeek; }
            set
            {
                if (value <= 160000)
                    value = 160000;

                //横方向のProgressbarの変更
                foreach (Rectangle item in WeekStackPanel.Children)
                {
                    // Same old-to-new rescale as MaxDaily, using the week maximum.
                    item.Height = (item.Height / 185.0 * maxWeek / value) * 185.0;
                }

                maxWeek = value;
                Tab_PowerPlan.WeekMax = value;
            }
        }
        public static double MaxMonth
        {
            get { return maxMonth; }
            set
            {
                // Floors the monthly scale at 160000, the same step the week uses.
                if (value <= 160000)
                    value = 160000;
                //横方向のProgressbarの変更
                foreach (Rectangle item in MonthStackPanel.Children)
                {
                    item.Height = (item.Height / 185.0 * maxMonth / value) * 185.0;
                }

                maxMonth = value;
                Tab_PowerPlan.MonthlyMax = value;
            }
        }
        public static double PowerValue
        {
            get { return powerValue; }
            set
            {
                // Adds rather than replaces: the value goes into the current hour, weekday and
                // day-of-month slots. The lists must already hold 24, 7 and 31 entries from Load,
                // or these indexers throw.
                hours[currentHour] += value;
                week[currentWeek] += value;
                month[currentMonth] += value;

                // While hidden only the lists change; when IsWindowsVisible becomes true,
                // setAllPowerPlan redraws the bars from them.
                if (IsWindowsVisible)
                {
                    setRealTimeVaule(value);
                    setDailyVaue(value);
                    setWeekVaule(value);
                    setMonthVaule(value);
                }
                
            }
        }
        public static StackPanel DailyStackPanel
        {
            get { return dailyStackPanel; }
            set { dailyStackPanel = value; }
        }
        public static StackPanel RealTimeStackPane
        {
            get { return realTimeStackPane; }
            set { realTimeStackPane = value; }
        }
        public static StackPanel WeekStackPanel
        {
            get { return weekStackPanel; }
            set { weekStackPanel = value; }
        }
        public static StackPanel MonthStackPanel
        {
            get { return monthStackPanel; }
            set { monthStackPanel = value; }
        }
        public static List<double> Hours
        {
            get { return hours; }
            set { hours = value; }
        }
        public static List<double> Week
        {
            get { return week; }
            set { week = value; }
        }
        public static List<double> Month
        {
            get { return month; }
            set { month = value; }
        }
        public static bool IsWindowsVisible
        {
            get { return isWindowsVisible; }
            set
            {
                isWindowsVisible = value;
                // Hiding zeroes every real-time bar; showing redraws the daily, weekly and monthly
                // bars but leaves the real-time strip at zero.
                int maxCount = RealTimeStackPane.Children.Count;
                if (value == false)//ウィンドウが現在invisible状態のときは値を更新しない．
                {

                    for (int i = 0; i < maxCount; i++)
                    {
                        Rectangle group = RealTimeStackPane.Children[i] as Rectangle;
                        group.Height = 0;
                    }
                }
                else
                {
                    setAllPowerPlan();
                }
            }
        }
        /// <summary>
        /// リアルタイムの電力グラフのProgressbarを変更する
        /// </summary>
        /// <param name="Value"></param>
        private static void setRealTimeVaule(double Value)
        {
            // Takes the bar at index 32, moves it to the front with the new height, and so scrolls
            // the strip: the newest value sits at index 0 and the oldest is reused. A value of 10
            // gives a height of 30.8.
            Rectangle item = RealTimeStackPane.Children[32] as Rectangle;
            realTimeStackPane.Children.Remove(item);
            item.Height = Value * 3.08;
            realTimeStackPane.Children.Insert(0, item);
        }
        /// <summary>
        /// 週ごとの電力値を格納した配列を書き換える
        /// また，maxWeek値を変更したときはそのバーも変更する
        /// </summary>
        /// <param name="Value"></param>
        private static void setWeekVaule(double Value)
        {
            Rectangle item = WeekStackPanel.Children[currentWeek] as Rectangle;
            // Together with the next line, h works out to the week total plus 10% of maxWeek, so
            // the scale grows once the total passes 90% of the maximum.
            double height = (week[currentWeek] / maxWeek) * 185.0;
            double h = (height / 185.0) * maxWeek + maxWeek * 0.1;
            if (maxWeek < h)
            {
                // Grows by one step per call, and the setter also rescales every other week bar.
                // Example: a 150000 total against 160000 gives h = 166000, so the maximum becomes
                // 320000 and the bar about 86.7 high.
                MaxWeek = maxWeek + 160000;
            }
            // The bar is drawn against the maximum as it stands after any rescale above.
            item.Height = (week[currentWeek] / maxWeek) * 185.0;

        }
        private static void setMonthVaule(double Value)
        {
            Rectangle item = MonthStackPanel.Children[currentMonth] as Rectangle;
            double height = (month[currentMonth] / maxMonth) * 185.0;
            // Same 90% test as the week, applied to today's slot in the month chart.
            double h = (height / 185.0) * maxMonth + maxMonth * 0.1;
            if (maxMonth < h)
            {
                MaxMonth = maxMonth + 160000;
            }
            item.Height = (month[currentMonth] / maxMonth) * 185.0;
        }
        private static void setDailyVaue(double Value)
        {
            Rectangle item = DailyStackPanel.Children[currentHour] as Rectangle;
            double height = (hours[currentHour] / maxDaily) * 185.0;
            // Example: an hour total of 28000 against 30000 gives h = 31000, so MaxDaily becomes
            // 60000 and the bar 86.3 high.
            double h = (height / 185.0) * maxDaily + maxDaily * 0.1;
            if (maxDaily < h)
            {
                MaxDaily = maxDaily + 30000;
            }
            item.Height = (hours[currentHour] / maxDaily) * 185.0;
        }
        /// <summary>
        /// 時間ごとの電力値をリセットする
        /// </summary>
        public static void resetHours()
        {
            // Zeroes both the stored values and the drawn bars; it needs 24 list entries and 24
            // rectangles.
            for (int i = 0; i < 24; i++)
            {
                hours[i] = 0;
                Rectangle item = DailyStackPanel.Children[i] as Rectangle;
                item.Height = 0;
            }
            // Puts the scale back to its floor and passes it on to Tab_PowerPlan.
            MaxDaily = 30000;

        }
        public static void resetWeek()
        {
            for (int i = 0; i < 7; i++)
            {
                week[i] = 0;
                Rectangle item = WeekStackPanel.Children[i] as Rectangle;
                item.Height = 0;
            }
            MaxWeek = 160000;
        }
        public static void resetMonth()
        {
            for (int i = 0; i < 31; i++)
            {
                month[i] = 0;
                Rectangle item = MonthStackPanel.Children[i] as Rectangle;
                item.Height = 0;
            }
            MaxMonth = 160000;
        }

        public static void ClearValue()
        {
            //各パネルのProgress Barを0にする
            resetHours();
            resetWeek();
            resetMonth();
            //現在の使用電力量をXMLファイルから削除する
            XElement root = doc.Element("root");
            // Removes every stored record of every date, not just the current period, and the
            // emptied file is written at once.
            root.RemoveAll();
            doc = new XDocument(root);
            doc.Save(PowerPlanFileNameXML);
        }

        /// <summary>
        /// どのプロファイルでのパワープランを読み込む
        /// </summary>
        /// <param name="setDateTime">どのプロファイルから読み込むか</param>
        public static void Load(DateTime setDateTime)
        {
            // The lists are rebuilt from scratch below to exactly 24, 7 and 31 entries.
            hours.Clear();
            week.Clear();
            month.Clear();
            latestHireDate = setDateTime;

            System.Globalization.DateTimeFormatInfo dfi = System.Globalization.DateTimeFormatInfo.CurrentInfo;
            System.Globalization.Calendar cal = dfi.Calendar;
            // Week membership follows the current culture's week rule and first day, so which
            // dates count as "this week" depends on regional settings. Like the week title, the
            // week stays inside the loaded date's year, so other years' same week is left out.
            int weekIndex = cal.GetWeekOfYear(latestHireDate, dfi.CalendarWeekRule, dfi.FirstDayOfWeek);

            // The hour slot comes from the clock, while the weekday and day slots come from
            // setDateTime.
            currentHour = DateTime.Now.Hour;//TimerEvent内で消費電力を保存する時間のインデックス
            currentWeek = int.Parse(latestHireDate.DayOfWeek.ToString("d"));//TimerEvent内で消費電力を保存する日のインデックス
            currentMonth = latestHireDate.Day - 1;//TimerEvent内で消費電力を保存する時間のインデックス

            if (!Directory.Exists(m_sProfileFullPath))
                Directory.CreateDirectory(m_sProfileFullPath);
            // Any read or parse failure gives an empty document, and the next save overwrites the
            // old file with it.
            try//ファイル読み込みにエラーがあったら初期化する
            {
                if (File.Exists(PowerPlanFileNameXML))
                {

                    doc = XDocument.Load(PowerPlanFileNameXML);
                }
                else
                {
                    doc = new XDocument(
                        new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("root", "")
                    );
                }
            }
            catch
            {
                doc = new XDocument(
                        new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("root", "")
                    );
            }
            XElement root = doc.Element("root");

            // Dates are matched by parsing the Date text with the current culture and comparing
            // short date strings.
            var day =
                from target in root.Descendants("Information")
                where latestHireDate.ToShortDateString() == DateTime.Parse(target.Attribute("Date").Value).ToShortDateString()
                select target;
            // Sorted numerically by Houre so the gap-filling loop below sees hours in order.
            var power =
               from target in day.Descendants("Detal")
               orderby int.Parse(target.Attribute("Houre").Value)
               select target;
            int maxCount = 0;
            foreach (var item in power)
            {
                // Pads zeros up to each record's hour: records for hours 2 and 5 give 0, 0, v2, 0,
                // 0, v5 and then zeros. A duplicate or out-of-range hour never matches, so the
                // padding runs to 24 and the loop breaks, which leaves any later hours at zero.
                while (maxCount != int.Parse(item.Attribute("Houre").Value) && maxCount < 24)
                {
                    hours.Add(0);
                    maxCount++;
                }
                if (maxCount > 23)//実行中に日付が変わったらファイルを更新しない
                {
                    break;
                }
                hours.Add(double.Parse(item.Attribute("PowerValue").Value));
                maxCount++;
            }
            for (int i = maxCount; i < 24; i++)//足りない分のグラフを埋める
            {
                hours.Add(0);
            }


            var weeklyPlan =
                from target in root.Descendants("Information")
                where weekIndex == cal.GetWeekOfYear(DateTime.Parse(target.Attribute("Date").Value), dfi.CalendarWeekRule, dfi.FirstDayOfWeek) && latestHireDate.Year == DateTime.Parse(target.Attribute("Date").Value).Year
                orderby target.Attribute("Date").Value
                select target;
            foreach (var item in weeklyPlan)
            {
                double powerValue = 0;
                var powers =
                    from target in item.Descendants("Detal")
                    select target;
                foreach (var p in powers)
                {
                    powerValue += double.Parse(p.Attribute("PowerValue").Value);
                }

                // Writes each day's summed hours into its Power attribute in the in-memory
                // document, which the next save or clear writes out. The query is deferred and
                // runs again in the grouping below, which reads these new values.
                item.Attribute("Power").Value = powerValue.ToString();
            }
            // Grouping by parsed date adds up several Information elements for the same day. The
            // week field is the numeric weekday as text, used as the slot index.
            var weeklyGroup =
                from target in weeklyPlan
                group target by DateTime.Parse(target.Attribute("Date").Value) into g
                orderby g.Key.DayOfWeek
                select new { Power = g.Sum(num => double.Parse(num.Attribute("Power").Value)), week = g.Key.DayOfWeek.ToString("d") };
            maxCount = 0;
            foreach (var item in weeklyGroup)
            {
                // Pads zeros up to each day's weekday number, the same way the hourly loop does.
                while (maxCount != int.Parse(item.week) && maxCount < 7)
                {
                    week.Add(0);
                    maxCount++;
                }
                if (maxCount > 7)//実行中に日付が変わったらファイルを更新しない
                {
                    break;
                }
                week.Add(item.Power);
                maxCount++;
            }

            for (int i = maxCount; i < 7; i++)//足りない分のグラフを埋める
            {
                week.Add(0);
            }

            int year = latestHireDate.Year;
            int monthly = latestHireDate.Month;
            // Selects the records from the loaded date's year and month.
            var MonthlyPlan =
                from target in root.Descendants("Information")
                where year == DateTime.Parse(target.Attribute("Date").Value).Year && monthly == DateTime.Parse(target.Attribute("Date").Value).Month
                orderby target.Attribute("Date").Value
                select target;
            foreach (var item in MonthlyPlan)
            {
                double powerValue = 0;
                var powers =
                    from target in item.Descendants("Detal")
                    select target;
                foreach (var p in powers)
                {
                    powerValue += double.Parse(p.Attribute("PowerValue").Value);
                }

                item.Attribute("Power").Value = powerValue.ToString();
            }
            var monthlyGroup =
                from target in MonthlyPlan
                group target by DateTime.Parse(target.Attribute("Date").Value) into g
                orderby g.Key
                select new { Power = g.Sum(num => double.Parse(num.Attribute("Power").Value)), day = g.Key.Day };
            // Always fills 31 slots whatever the month's length; setAllPowerPlan hides the unused
            // ones.
            maxCount = 0;
            var monthMax = 31;
            foreach (var item in monthlyGroup)
            {
                // Slots are day - 1, so records for the 1st and 3rd give v1, 0, v3 and then zeros.
                while (maxCount != item.day - 1 && maxCount < monthMax)
                {
                    month.Add(0);
                    maxCount++;
                }
                if (maxCount > monthMax)//実行中に日付が変わったらファイルを更新しない
                {
                    break;
                }
                month.Add(item.Power);
                maxCount++;
            }

            for (int i = maxCount; i < monthMax; i++)//足りない分のグラフを埋める
            {
                month.Add(0);
            }

            // Picks new scales from the rebuilt lists and redraws all three charts.
            setAllPowerPlan();
        }
        /// <summary>
        /// 現在のパワープランのデータをファイルに書き出す
        /// </summary>
        public static void SavePowerPlan()
        {
            //現在の保存プランを読み込む
            XElement root = doc.Element("root");
            doc = new XDocument(root);

            //重要！　ファイル保存の処理は日付が変わる直前に呼ばれるので，
            //ここでDateTime.Nowを呼んで値を保存するとずれた時間が保存されてしまう
            DateTime dt = DateTime.Now;
            // An hour change since the last save means the total belongs to the previous hour.
            // Data gathered for 23 and saved at 00:00:01 is stored under hour 23 of the previous
            // date.
            if (dt.Hour != currentHour)
                dt = dt.AddHours(-1);
            var infoList =
            from target in root.Descendants("Information")
            where dt.ToShortDateString() == DateTime.Parse(target.Attribute("Date").Value).ToShortDateString()
            select target;

            // Deferred query: it runs when Remove is called, finding that hour's old Detal under
            // the matching dates.
            var detailList =
                from target in infoList.Descendants("Detal")
                where dt.Hour.ToString() == target.Attribute("Houre").Value
                select target;
            //現在の日付に合わせてファイルを更新する
            if (infoList.Count() == 0)
            {
                // A new date starts with Power "0"; Load recomputes it from the Detal elements.
                XElement element1 =
                     new XElement("Information",
                                    new XAttribute("Date", dt.ToShortDateString()),
                                    new XAttribute("Power", "0")
                     );
                XElement element2 =
                    new XElement("Detal",
                                    new XAttribute("Houre", dt.Hour),
                                    new XAttribute("PowerValue", hours[currentHour].ToString())
                    );
                element1.Add(element2);
                root.Add(element1);
            }
            else
            {
                // Saving again within the same hour replaces that hour's Detal instead of adding a
                // second one.
                detailList.Remove();
                XElement element2 =
                    new XElement("Detal",
                                    new XAttribute("Houre", dt.Hour),
                                    new XAttribute("PowerValue", hours[currentHour].ToString())
                    );
                // If several Information elements share the date, the new hour goes under the last
                // one.
                infoList.Last().Add(element2);
            }
            //★シリアライズした内容をファイルに保存
            doc = new XDocument(root);
            try
            {
                // Write failures are ignored; the data stays in doc and is written at the next
                // successful save.
                doc.Save(PowerPlanFileNameXML);
            }
            catch
            {
            }
            // Only the indices move to the present time; the list values stay as they were.
            currentHour = DateTime.Now.Hour;
            currentWeek = int.Parse(DateTime.Now.DayOfWeek.ToString("d"));
            currentMonth = DateTime.Now.Day - 1;
        }

        private static void setAllPowerPlan()
        {
            // Rounds up to the next multiple of 30000 strictly above the largest hour, after
            // truncating to int: 45000 gives 60000, exactly 30000 gives 60000, all zeros give
            // 30000.
            MaxDaily = ((int)hours.Max() / 30000 + 1) * 30000;
            for (int i = 0; i < 24; i++)
            {
                Rectangle item = DailyStackPanel.Children[i] as Rectangle;
                item.Height = (hours[i] / MaxDaily) * 185.0;
            }
            // Same rounding in steps of 160000 for the weekly scale.
            MaxWeek = ((int)week.Max() / 160000 + 1) * 160000;
            for (int i = 0; i < 7; i++)
            {
                Rectangle item = WeekStackPanel.Children[i] as Rectangle;
                item.Height = (week[i] / MaxWeek) * 185.0;
            }
            MaxMonth = ((int)month.Max() / 160000 + 1) * 160000;
            // The number of visible days follows the clock's current month, not the loaded date:
            // in a 28-day month, slots 28 to 30 are hidden.
            int dayIndex = System.DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month) - 1;
            for (int i = 0; i <= dayIndex; i++)
            {
                Rectangle item = MonthStackPanel.Children[i] as Rectangle;
                item.Visibility = System.Windows.Visibility.Visible;
                item.Height = (month[i] / MaxMonth) * 185.0;
            }
            // Hides the slots past the month's last day so leftover values are not shown.
            for (int i = dayIndex + 1; i <= 30; i++)
            {
                //日付が変わった後の古いデータ
                Rectangle item = MonthStackPanel.Children[i] as Rectangle;
                item.Visibility = System.Windows.Visibility.Hidden;
            }
        }

    }
}
