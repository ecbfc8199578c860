using System;
using System.Collections.Generic;

namespace Core.BL
{
    //Информация о дополнительном счете
    [Serializable()]
    public class ExtraScore
    {
        public string Name { get; set; }

        //Конструктор
        public ExtraScore(string name)
        {
            Name = name;
        }
    }

    //Информация о дополнительном счете 1-го уровня
    [Serializable()]
    public class ExtraScoreSingle : ExtraScore
    {
        /// <summary>
        /// IdOrder is only stored here. Nothing in this class sorts by it.
        /// </summary>
        public long IdOrder { get; set; }
        public string Value { get; set; }

        //Заполнение значений
        void setValues(long idOrder, string value)
        {
            IdOrder = idOrder;
            Value = value;
        }

        //Конструктор для родителя события
        public ExtraScoreSingle(long idOrder, string name, string value, SportEvent parent = null)
            : base(name)
        {
            // Values are set before the object is added to a parent, so the parent never holds an
            // empty entry.
            setValues(idOrder, value);

            //Добавляем объект на создающего в родителя
            if (parent != null)
                parent.ExtraScores.Add(this);
        }

        //Конструктор для родителя группового счета 2-го уровня
        public ExtraScoreSingle(long idOrder, string name, string value, ExtraScoreGroup parent = null)
            : base(name)
        {
            setValues(idOrder, value);

            //Добавляем объект на создающего в родителя
            if (parent != null)
                parent.Values.Add(this);
        }
    }

    //Информация о дополнительном счете, состоящем из группы значений
    [Serializable()]
    public class ExtraScoreGroup : ExtraScore
    {
        public List<ExtraScoreSingle> Values { get; set; }

        //Конструктор
        public ExtraScoreGroup(string name, SportEvent parent = null)
            : base(name)
        {
            // The list is created before the group is attached to the event, so callers can add
            // children through the parent right away.
            Values = new List<ExtraScoreSingle>();

            //Добавляем объект на создающего в родителя
            if (parent != null)
                parent.ExtraScores.Add(this);
        }
    }
}
