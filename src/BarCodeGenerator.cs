using System;
using System.Linq;
using System.Text;

namespace WordWork
{
    /// <summary>
    /// Класс позволяет генерировать 
    /// шрифтовой штрихкод согласно правилам:
    /// 1. Начальный код ввода - 29
    /// 2. Код товара - 10 символов согласно таблице соответствия
    /// 3. КС - контрольная сумма.
    /// </summary>
    public class BarCodeGenerator
    {
        /// <summary>
        /// Начальный код ввода
        /// </summary>
        private const int prefix = 29;

        /// <summary>
        /// Метод вызывает формирование штрихкода
        /// </summary>
        /// <param name="_code">код товара</param>
        /// <returns>сгенерированный и готовый к печати штрихкод</returns>
        public static string GenerateBarCode(int _code)
        {
            // Инициализация и создание строки полного  кода с КС = 0
            int check = CheckBarCode(string.Format("{0}{1}{2}", prefix, _code.ToString("D10"), 0));

            // Собираем полную строку с проставленной КС
            string full = string.Format("{0}{1}{2}", prefix, _code.ToString("D10"), check);

            // Вставляем разделительные элементы между начальными и конечными
            // группами кодов дополнительными знаками | - 124
            return InsertSeparator(full);
        }

        
        /// <summary>
        /// вычисление контрольной суммы для штрихкода
        /// </summary>
        /// <param name="_code"></param>
        /// <returns>контрольная сумма для штрихкода 13 цифр</returns>
        private static int CheckBarCode(string _code)
        {
            int result = 0;

            // Odd positions weigh 3, even ones 1; the placeholder 0 at index 12 adds nothing. For
            // code 1, "2900000000010" sums 2 + 27 + 3 = 32.
            for (int i = 0; i < _code.Length; i++)
            {
                if (i % 2 != 0)
                {
                    // A negative code puts a minus sign here and Convert.ToInt32 throws.
                    result += Convert.ToInt32(_code.Substring(i, 1)) * 3;

                }
                else
                {
                    result += Convert.ToInt32(_code.Substring(i, 1));
                }
            }

            // 32 gives 10 - 2 = 8; a sum ending in 0 gives 10, which the next line turns into 0.
            result = 10 - result % 10;

            // если результат получается больше 9 - значит, ставим ноль
            result = (result > 9) ? 0 : result;
            return result;
        }

        /// <summary>
        /// Вставляет в сформированную строку штрихкода 
        /// дополнительные разделные знаки | - 124
        /// </summary>
        /// <param name="_code">строка с кодом 29xxxxxxxxxxC</param>
        /// <returns>Сгенерированный штрихкод с разделителеями и спец кодировкой</returns>
        private static string InsertSeparator(string _code)
        {
            string result = _code;

            // One offset per character of the 15-character string; entries 1 and 8 are 48, so both
            // bars pass through unchanged.
            byte[] convert = new Byte[] { 33, 48, 48, 48, 64, 64, 48, 64, 48, 80, 80, 80, 80, 80, 112};

            result = result.Insert(1, "|");
            // Index 8 counts the first bar, so the 13 digits split into groups of 1, 6 and 6.
            result = result.Insert(8, "|");

            StringBuilder rus = new StringBuilder("");

            for (int j = 0; j < result.Length; j++)
            {
                rus.Append((char)(result[j] - 48 + convert[j]));
            }
            
            return rus.ToString();
        }
    }
}
