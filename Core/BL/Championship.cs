/*
 * Models a championship that owns its sport events and orders them by configurable rules. The
 * constructor registers the instance in its parent's championship table. SetOrderingRules turns
 * string keys into key selectors, and SortEvents later applies them to rebuild Events in sorted
 * order. Clone and Equals work from Id and the summary counters, not from the events themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.BL
{
    [Serializable()]
    public class Championship : SportEntity, ICloneable
    {
        //Дата ближайшего события
        public DateTime? ClosestEvent = null;

        //Количество событий в чемпионате
        public long EventsCount { get; set; }

        //Количество событий в чемпионате в разбивке по периодам.
        public Dictionary<string, long> EventsCountByPeriod { get; set; }

        //Признак того, что чемпионат долгосрочный
        public bool IsLongTerm { get; set; }

        //Список событий
        public Dictionary<long, SportEvent> Events { get; set; }             //Id, Event

        //Правила сортировки событий
        private List<Func<SportEvent, object>> _ItemsOrdering;

        //Конструктор
        public Championship(long id, string name, SportType parent = null)
            : base(id, parent)
        {
            Name = name;

            Events = new Dictionary<long, SportEvent>();
            _ItemsOrdering = new List<Func<SportEvent, object>>();
            EventsCountByPeriod = new Dictionary<string, long>();

            //Добавляем объект на создающего на верхний уровень
            if (parent != null)
            {               
                // The parent's table is locked because other championships may register
                // concurrently; if the id is already present, the earlier instance stays and this
                // one is not added.
                lock (parent.Championships)
                {
                    if (!parent.Championships.ContainsKey(id))
                        parent.Championships.Add(id, this);
                }
            }
        }

        //Установка значений базовой сортировки чемпионата
        public void SetOrderingRules(List<object> orderingKeys)
        {
            // Each call replaces the previous rules entirely, so an empty input makes SortEvents
            // fall back to date ordering.
            _ItemsOrdering.Clear();
            List<string> orderingRules = new List<string>();

            //Парсим входящий список
            foreach (var o in orderingKeys)
            {
                // Non-string keys are skipped silently, and unrecognised strings add no rule
                // below.
                var s = o as string;
                if (s != null)
                    orderingRules.Add(Convert.ToString(o));
            }

            //Заполняем список базовой сортировки
            foreach (string s in orderingRules)
            {
                if (s == "name")
                    _ItemsOrdering.Add(a => a.Name);
                else if (s == "date")
                    _ItemsOrdering.Add(a => a.BeginTimeUnixtimestamp);
                else if (s == "order")
                    _ItemsOrdering.Add(a => a.Order);
                else if (s == "num")
                    _ItemsOrdering.Add(a => a.NumSort);
                else if (s == "win")
                    _ItemsOrdering.Add(a =>
                    {
                        try
                        {
                            // If any level is empty or no Common coefficient exists, First throws
                            // and the event sorts first via long.MinValue.
                            return a.MainCoefficients.Values.First().Rows.Values.First().Groups.Values.First().Coefficients.Values.First(q => q.CoefficientType == BetCoefficient.ValueType.Common).Value;
                        }
                        catch (Exception)
                        {
                            return long.MinValue;
                        }
                    });
                else if (s == "total")
                    _ItemsOrdering.Add(a =>
                    {
                        try
                        {
                            return a.MainCoefficients.Values.First().Rows.Values.First().Groups.Values.First().Coefficients.Values.First(q => q.CoefficientType == BetCoefficient.ValueType.Total).Value;
                        }
                        catch (Exception)
                        {
                            // A missing Total coefficient yields null, which the default comparer
                            // ranks before non-null keys.
                            return null;
                        }
                    });
            }
        }

        //Сортировка событий чемпионата
        public void SortEvents()
        {
            try
            {
                //Будущее по ближайшей дате         
                if (_ItemsOrdering.Count < 1)
                {
                    // Events sort by BeginTime, with the home side breaking ties.
                    Events = Events.Values.OrderBy(a => a.BeginTime).ThenBy(a => a.Home).ToDictionary(a => a.Id);
                }
                else if (_ItemsOrdering.Count < 2)
                {
                    Events = Events.Values.OrderBy(a => _ItemsOrdering[0].Invoke(a)).ToDictionary(a => a.Id);
                }
                else
                {
                    // The first rule is the primary key, and each later rule in list order becomes
                    // a ThenBy tie-breaker; for example, ["date","name"] orders by timestamp, then
                    // by name.
                    var result = Events.Values.OrderBy(a => _ItemsOrdering[0].Invoke(a));

                    foreach (var e in _ItemsOrdering.ToList().Skip(1))
                        result = result.ThenBy(a => e.Invoke(a));

                    // Events is replaced only after ToDictionary finishes, so a throw anywhere
                    // leaves the old dictionary intact.
                    Events = result.ToDictionary(a => a.Id);

                    //Локальная сортировка
                    int order = 0;
                    // Numbers events 0, 1, 2 and so on in their new order; this renumbering
                    // happens only in the multi-rule branch.
                    foreach (var e in Events.Values)
                    {
                        e.LocalOrder = order;
                        order += 1;
                    }
                }
            }
            catch (Exception) { }
        }

        //Клонирование
        public object Clone()
        {
            // The copy is built without a parent, so it is not registered anywhere; Events,
            // ordering rules and ClosestEvent are not carried over, while EventsCountByPeriod gets
            // its own dictionary.
            return new Championship(Id, Name)
            {
                Order = Order,
                EventsCount = EventsCount,
                IsLongTerm = IsLongTerm,
                EventsCountByPeriod = new Dictionary<string, long>(EventsCountByPeriod)
            };
        }

        //Сравнение
        public override bool Equals(object obj)
        {
            // Two championships are equal whenever their Ids match, regardless of name or
            // contents.
            if (obj is Championship && (obj as Championship).Id == Id)
                return true;
            else
                return false;
        }

        //Код
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
