/*
 * Builds fixed lists of TableModel rows for several screens, filling the generic Column1 to
 * Column4 text fields and numbering rows through Index. Every call creates a new list and new
 * rows, so a caller can change what it gets without affecting later calls. GetActualRequests and
 * GetCheck build their lists inside Task.Run and hand back a Task, while the other methods return
 * the list directly; no outside source is read, and all values are literals or derived from
 * today's date.
 */
using Manager.Model.SqlTables;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Manager.Model
{
    public class MockDataRepository
    {
        public List<TableModel> GetTasks()
        {
            var list = new List<TableModel>();
            // Column1 joins today's date, in the current culture's short date format, a newline
            // and a priority line; the next two rows add one and two days, so the dates shift with
            // the system clock and row order matches date order.
            list.Add(new TableModel {Column1 = DateTime.Today.ToShortDateString() + "\nприориет 1", Column2 = "Задача №1", Index = 0});
            list.Add(new TableModel {Column1 = DateTime.Today.AddDays(1).ToShortDateString() + "\nприориет 2", Column2 = "Задача №2", Index = 1});
            list.Add(new TableModel { Column1 = DateTime.Today.AddDays(2).ToShortDateString() + "\nприориет 3", Column2 = "Задача №3", Index = 2 });
            return list;
        }

        public List<TableModel> GetEvents()
        {
            // Rows here hold the time as fixed text in Column1 and a third value in Column3; Index
            // follows list position, 0 to 2.
            var list = new List<TableModel>()
            {
                new TableModel { Column1 = "12.01 00:15", Column2 = "событие №1", Column3 = "A500AA93", Index = 0},
                new TableModel { Column1 = "12.01 01:15", Column2 = "событие №2", Column3 = "A888A93", Index = 1},
                new TableModel { Column1 = "12.01 10:15", Column2 = "событие №3", Column3 = "B221TT27", Index = 2}
            };

            return list;
        }

        public List<TableModel> GetTrucks()
        {
            // Column1 stacks three lines joined by \n inside one cell. GetAtps builds the same
            // three rows as a separate list, so the two results never share instances.
            var list = new List<TableModel>()
            {
                new TableModel { Column1 = "12.01 00:15 \nПогружен \nЗаявка №1", Column2 = "Разная иформация о том, что могло бы быть", Index = 0},
                new TableModel { Column1 = "13.01 13:15 \nПогружен \nЗаявка №2", Column2 = "В России заявили об полном уничтожении запасов вещества, которым отравили Скрипаля", Index = 1},
                new TableModel { Column1 = "14.01 18:15 \nПогружен \nЗаявка №3", Column2 = "В конгрессе США не нашли связи между избирательной кампанией Трампа и Россией", Index = 2}
            };

            return list;
        }

        public Task<List<TableModel>> GetActualRequests()
        {
            // Task.Run builds the list on a thread-pool thread; no I/O happens, so the Task
            // completes as soon as the lambda returns.
            return Task.Run(() =>
            {
                // Column3 packs five lines separated by \n; the last two rows carry identical
                // Column3 text while keeping distinct Index values 2 and 3.
                var list = new List<TableModel>()
                {
                    new TableModel {Column1 = "12.01 00:15 №350", Column2 = "Олимпийская чемпионка Игр в Сочи российская фигуристка Аделина Сотникова рассказала о том, какие трудности ей пришлось испытать, когда она стала обладательницей золотой медали.", Column3 = "25.07 \n31.07\n25000m\n25000m\n25000m", Index = 0},
                new TableModel {Column1 = "12.01 00:15 №350", Column2 = "В начале 2018 года было принято решение открыть работы по модернизации «Ангары»: облегчить ее, увеличить ее тяговооруженность и создать ракету в тяжелом классе. ", Column3 = "25.08 \n31.08\n15000m\n15000m\n15000m", Index = 1},
                new TableModel {Column1 = "12.01 00:15 №350", Column2 = "Решение о начале работ над «Ангарой» принято еще в январе 1995 года. Тогда же головным разработчиком назначен «Центр Хруничева», выпускающий, в частности, тяжелые ракеты «Протон».", Column3 = "25.09 \n31.09\n35000m\n35000m\n35000m", Index = 2},
                new TableModel {Column1 = "12.01 00:15 №350", Column2 = "Пока стоимость «Ангары-А5» оценивается в 100 миллионов долларов.", Column3 = "25.09 \n31.09\n35000m\n35000m\n35000m", Index = 3}
                };
                return list;
            });
        }

        public List<TableModel> GetAtps()
        {
            var list = new List<TableModel>()
            {
                new TableModel { Column1 = "12.01 00:15 \nПогружен \nЗаявка №1", Column2 = "Разная иформация о том, что могло бы быть", Index = 0},
                new TableModel { Column1 = "13.01 13:15 \nПогружен \nЗаявка №2", Column2 = "В России заявили об полном уничтожении запасов вещества, которым отравили Скрипаля", Index = 1},
                new TableModel { Column1 = "14.01 18:15 \nПогружен \nЗаявка №3", Column2 = "В конгрессе США не нашли связи между избирательной кампанией Трампа и Россией", Index = 2}
            };

            return list;
        }

        public Task<List<TableModel>> GetCheck()
        {
            return Task.Run(() =>
            {
                var list = new List<TableModel>()
                    {
                        new TableModel {Column1 = "18.03.2018", Column2 = "Водитель", Column3 = "Иванов Иван Иванович", Column4 = "+7(900)000-00-00", Index = 0},
                        new TableModel {Column1 = "18.03.2018", Column2 = "Автомобиль", Column3 = "Е234ЕЕ23", Column4 = "+7(900)000-00-00", Index = 1},
                        new TableModel {Column1 = "19.03.2018", Column2 = "Прицеп", Column3 = "AH733123", Column4 = "+7(900)000-00-00"}
                    };

                return list;
            });
        }
    }
}
